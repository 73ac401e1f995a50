// Plain stand-in for the maker's view-session library, which no registry serves:
// this plugin shows no view, so there is nothing to open or close.
namespace Awesome.Iiko.ViewSession
{
    public static class ViewSession
    {
        public static void Initialize()
        {
        }

        public static void Shutdown()
        {
        }
    }
}
