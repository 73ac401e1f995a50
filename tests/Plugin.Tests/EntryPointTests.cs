/*
 * Tests EntryPoint by making each test instance stand in as the host's log and operations, so
 * everything the plugin writes through ILog lands in one list that the asserts read. One test
 * starts the plugin and checks its start warning and the Sentry SDK. Another disposes it and
 * checks the final INFO line. A third starts it with no operations service and expects an error
 * line rather than an exception. The last builds a logger with IikoSink and checks how each
 * Serilog level reaches ILog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Plugin;
using Plugin.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Data.Operations;
using Sentry;
using Serilog;
using Xunit;

namespace Plugin.Tests
{
    // PluginContext, Log.Logger and the Sentry SDK are static: these tests share one class, so xunit runs them one by one.
    public class EntryPointTests : ILog, IOperationService
    {
        /// <summary>
        /// Each ILog call appends one tuple here, in call order. xunit builds a new instance for
        /// each test, so the list starts empty every time.
        /// </summary>
        private readonly List<(string Level, string Message, Exception Exception)> _lines = new();

        public EntryPointTests()
        {
            // Setting the static context here, before any test body, also restores Operations
            // after the test that sets it to null.
            PluginContext.Log = this;
            PluginContext.Operations = this;
        }

        [Fact]
        public void StartWritesTheStartWarningAndEnablesSentry()
        {
            using var plugin = new EntryPoint();

            // The tuple must match the level, the full text and a null exception exactly.
            Assert.Contains(("WARN", "Start project:\"iiko-sailplay\", version:\"10.12.14\", env:\"dev\"", null), _lines);
            Assert.DoesNotContain(_lines, line => line.Level == "ERROR");
            Assert.True(SentrySdk.IsEnabled);
        }

        [Fact]
        public void StopWritesPluginStoppedLast()
        {
            new EntryPoint().Dispose();

            // Last takes the final INFO line, so any INFO written after "Plugin stopped." fails
            // this test.
            Assert.Equal("Plugin stopped.", _lines.Last(line => line.Level == "INFO").Message);
        }

        [Fact]
        public void StartWithoutOperationsLogsAnErrorAndDoesNotThrow()
        {
            // The test fails if the constructor lets an exception escape, so any failure must be
            // reported through ILog.Error instead.
            PluginContext.Operations = null;

            new EntryPoint();

            Assert.Contains(_lines, line => line.Level == "ERROR");
        }

        [Fact]
        public void IikoSinkRoutesEachEventByLevel()
        {
            var exception = new InvalidOperationException();
            using (var logger = new LoggerConfiguration().WriteTo.IikoSink().CreateLogger())
            {
                logger.Error(exception, "failed {Id}", 1);
                logger.Error("error {Id}", 2);
                logger.Information("info {Id}", 3);
                logger.Warning("warning {Id}", 4);
            }

            // The expected order is the call order, and only the first tuple carries the
            // exception. Each message is rendered with its value, so "failed {Id}" with 1 becomes
            // "failed 1".
            Assert.Equal(new (string, string, Exception)[]
            {
                ("ERROR", "failed 1", exception),
                ("ERROR", "error 2", null),
                ("INFO", "info 3", null),
                ("WARN", "warning 4", null)
            }, _lines);
        }

        void ILog.Info(string message) => _lines.Add(("INFO", message, null));

        void ILog.Warn(string message) => _lines.Add(("WARN", message, null));

        void ILog.Error(string message) => _lines.Add(("ERROR", message, null));

        void ILog.Error(string message, Exception exception) => _lines.Add(("ERROR", message, exception));

        Terminal IOperationService.GetHostTerminal() => new Terminal { Id = Guid.NewGuid(), Name = "Till 1" };

        /// <summary>
        /// A null group must not produce an ERROR line, because the start test asserts there is
        /// none.
        /// </summary>
        TerminalsGroup IOperationService.GetHostTerminalsGroup() => null;

        Restaurant IOperationService.GetHostRestaurant() => new Restaurant { Name = "Cafe", DepartmentCode = "D-01" };
    }
}
