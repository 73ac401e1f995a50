// Small working replacement for the Sentry.Serilog package, which no registry here serves.
// It hands on to the served Sentry SDK: events go to Sentry as events and breadcrumbs.
using System;
using Sentry.Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Sentry.Serilog
{
    public class SentrySerilogOptions : SentryOptions
    {
        /// <summary>
        /// Both default to Verbose in this stub, so every event is sent. Sentry.Serilog defaults
        /// them to Information and Error.
        /// </summary>
        public LogEventLevel MinimumBreadcrumbLevel { get; set; }
        public LogEventLevel MinimumEventLevel { get; set; }
    }

    internal sealed class SentrySink : ILogEventSink, IDisposable
    {
        private readonly SentrySerilogOptions _options;
        private readonly IDisposable _sdk;

        public SentrySink(SentrySerilogOptions options)
        {
            _options = options;
            _sdk = SentrySdk.Init(options);
        }

        public void Emit(LogEvent logEvent)
        {
            var message = logEvent.RenderMessage();
            if (logEvent.Level >= _options.MinimumEventLevel)
            {
                // SentryLevel runs Debug..Fatal as Serilog's levels run Debug..Fatal.
                var level = (SentryLevel)Math.Max(0, (int)logEvent.Level - 1);
                SentrySdk.CaptureEvent(new SentryEvent(logEvent.Exception) { Message = message, Level = level });
            }

            if (logEvent.Level >= _options.MinimumBreadcrumbLevel)
            {
                // BreadcrumbLevel runs Debug (-1)..Critical (3) as Serilog's levels run Debug..Fatal.
                var level = (BreadcrumbLevel)Math.Max(-1, (int)logEvent.Level - 2);
                SentrySdk.AddBreadcrumb(message, level: level);
            }
        }

        public void Dispose()
        {
            _sdk.Dispose();
        }
    }
}

namespace Serilog
{
    public static class SentrySinkExtensions
    {
        public static LoggerConfiguration Sentry(
            this LoggerSinkConfiguration loggerConfiguration,
            Action<SentrySerilogOptions> configure)
        {
            var options = new SentrySerilogOptions();
            configure(options);
            return loggerConfiguration.Sink(new SentrySink(options));
        }
    }
}
