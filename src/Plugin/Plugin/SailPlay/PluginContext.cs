/*
 * Writes one SailPlay initialize message to Serilog's static logger and does nothing more.
 */
using Serilog;

namespace Plugin.SailPlay
{
    public static class PluginContext
    {
        public static void Initialize()
        {
            Log.Information("SailPlay: initialize");
        }
    }
}
