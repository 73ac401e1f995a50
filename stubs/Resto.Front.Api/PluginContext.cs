// Stand-in for the iikoFront API that the host program hands a plugin (no registry serves it):
// only what this plugin calls. The host sets Log and Operations.
using System;
using Resto.Front.Api.Data.Operations;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable
    {
    }

    public interface ILog
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message);
        void Error(string message, Exception exception);
    }

    public interface IOperationService
    {
        Terminal GetHostTerminal();
        TerminalsGroup GetHostTerminalsGroup();
        Restaurant GetHostRestaurant();
    }

    public static class PluginContext
    {
        public static ILog Log { get; set; }
        public static IOperationService Operations { get; set; }
    }
}

namespace Resto.Front.Api.Attributes
{
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId)
        {
        }
    }
}

namespace Resto.Front.Api.Data.Operations
{
    public class Terminal
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class TerminalsGroup
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class Restaurant
    {
        public string Name { get; set; }
        public string DepartmentCode { get; set; }
    }
}
