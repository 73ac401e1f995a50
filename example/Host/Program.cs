// Stands in for iikoFront, which cannot be had here: it hands the plugin its log and operations,
// creates Plugin.EntryPoint, waits for Enter (or the end of input) and disposes it.
using System;
using Plugin;
using Resto.Front.Api;
using Resto.Front.Api.Data.Operations;

namespace Host
{
    public sealed class Program : ILog, IOperationService
    {
        private readonly string[] _args;

        private Program(string[] args)
        {
            _args = args;
        }

        public static void Main(string[] args)
        {
            var host = new Program(args);
            // EntryPoint's constructor logs and asks the host for its terminal, so both must be
            // set before it is created.
            PluginContext.Log = host;
            PluginContext.Operations = host;
            // iikoFront's own licence check for the PluginLicenseModuleId module has passed here; it is not rebuilt.
            var plugin = new EntryPoint();
            Console.ReadLine();
            plugin.Dispose();
        }

        /// <summary>
        /// An absent argument gives null, so a short command line makes the matching Get method
        /// below return null.
        /// </summary>
        private string Arg(int index)
        {
            return index < _args.Length ? _args[index] : null;
        }

        public Terminal GetHostTerminal()
        {
            // A fresh Guid is made on every call, so two calls never give the same Id.
            return Arg(0) == null ? null : new Terminal { Id = Guid.NewGuid(), Name = Arg(0) };
        }

        public TerminalsGroup GetHostTerminalsGroup()
        {
            return Arg(1) == null ? null : new TerminalsGroup { Id = Guid.NewGuid(), Name = Arg(1) };
        }

        public Restaurant GetHostRestaurant()
        {
            // DepartmentCode is the fourth argument and may be null even when a restaurant name is
            // given.
            return Arg(2) == null ? null : new Restaurant { Name = Arg(2), DepartmentCode = Arg(3) };
        }

        public void Info(string message) => Console.WriteLine("INFO " + message);

        public void Warn(string message) => Console.WriteLine("WARN " + message);

        public void Error(string message) => Console.WriteLine("ERROR " + message);

        public void Error(string message, Exception exception) => Console.WriteLine("ERROR " + message + Environment.NewLine + exception);
    }
}
