/*
 * Manages the plugin's lifetime inside the iiko Front host. The constructor sets up Serilog with
 * Sentry and host-log sinks, starts the view session and passes a shared subscription stack to
 * Main.Run. Dispose tears these pieces down in roughly reverse order, popping and disposing
 * whatever the stack holds. Failures on either path go to the host log instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Awesome.Iiko.ViewSession;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.Data.Operations;
using Sentry;
using Sentry.Serilog;
using Serilog;
using Serilog.Events;
using Plugin.Extensions;
using Plugin.SailPlay;
using Log = Serilog.Log;
using PluginContext = Resto.Front.Api.PluginContext;

namespace Plugin
{
    [PluginLicenseModuleId(21016318)]
    public sealed class EntryPoint : IFrontPlugin
    {
        /// <summary>
        /// Disposables held for teardown. A stack makes Dispose release them in reverse order of
        /// pushing.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;

        public EntryPoint()
        {
            subscriptions = new Stack<IDisposable>();
            // The logger is set up first so the later steps can log. Any exception skips the
            // remaining steps and is written to the host log, because Serilog may not be
            // configured yet. The plugin object is still constructed.
            try
            {
                InitializeComponents();
                ViewSession.Initialize();
                Main.Run(subscriptions, Consts.ProjectName, Consts.ReleaseType, Consts.ReleaseVersion);
                Log.Warning("Start project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}",
                    Consts.ProjectName,
                    Consts.ReleaseVersion,
                    Consts.ReleaseType);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
        }

        private void InitializeComponents()
        {
            InitializeLogger();
            SailPlay.PluginContext.Initialize();
        }

        private static void InitializeLogger()
        {
            // Every event carries the four release properties, and each event goes to both Sentry
            // and the host log through IikoSink.
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", Consts.ProjectName, false)
                .Enrich.WithProperty("SourceName", Consts.SourceName, false)
                .Enrich.WithProperty("ReleaseVersion", Consts.ReleaseVersion, false)
                .Enrich.WithProperty("ReleaseType", Consts.ReleaseType, false)
                .WriteTo.Sentry(InitSentry)
                .WriteTo.IikoSink()
                .CreateLogger();
        }

        /// <summary>
        /// Information and above become Sentry breadcrumbs, and Warning and above become Sentry
        /// events, so the startup Log.Warning is reported as an event.
        /// </summary>
        private static void InitSentry(SentrySerilogOptions item)
        {
            item.Dsn = Consts.SentryDsn;
            item.SendDefaultPii = true;
            item.StackTraceMode = StackTraceMode.Enhanced;
            item.MaxBreadcrumbs = 100;
            item.Environment = Consts.ReleaseType;
            item.Release = Consts.ReleaseVersion;
            item.MinimumBreadcrumbLevel = LogEventLevel.Information;
            item.MinimumEventLevel = LogEventLevel.Warning;
            item.DefaultTags.Add("ProjectName", Consts.ProjectName);
            item.DefaultTags.Add("SourceName", Consts.SourceName);
            item.DefaultTags.Add("ReleaseVersion", Consts.ReleaseVersion);
            item.DefaultTags.Add("ReleaseType", Consts.ReleaseType);
            AddIikoTags(item);
        }

        /// <summary>
        /// Any host lookup may return null. The null-conditional reads then add the tag with a null
        /// value instead of failing.
        /// </summary>
        private static void AddIikoTags(SentrySerilogOptions item)
        {
            var terminal = PluginContext.Operations.GetHostTerminal();
            item.DefaultTags.Add("TerminalId", terminal?.Id.ToString());
            item.DefaultTags.Add("TerminalName", terminal?.Name);
            var terminalGroup = PluginContext.Operations.GetHostTerminalsGroup();
            item.DefaultTags.Add("TerminalsGroupId", terminalGroup?.Id.ToString());
            item.DefaultTags.Add("TerminalsGroupName", terminalGroup?.Name);
            var restaurant = PluginContext.Operations.GetHostRestaurant();
            item.DefaultTags.Add("RestaurantName", restaurant?.Name);
            item.DefaultTags.Add("DepartmentCode", restaurant?.DepartmentCode);
        }

        public void Dispose()
        {
            // On each teardown step, InvalidComObjectException is swallowed silently. Other
            // exceptions are logged to the host, and teardown continues.
            try
            {
                Main.Stop();
            }
            catch (System.Runtime.InteropServices.InvalidComObjectException)
            {
                // Do nothing.
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // Each pop has its own try, so one failing subscription does not stop the rest from
            // being disposed.
            while (subscriptions.Any())
            {
                try
                {
                    subscriptions.Pop().Dispose();
                }
                catch (System.Runtime.InteropServices.InvalidComObjectException)
                {
                    // Do nothing.
                }
                catch (Exception e)
                {
                    PluginContext.Log.Error(e.Message, e);
                }
            }
            try {
                ViewSession.Shutdown();
            } 
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
            // Serilog is flushed and closed last. The final message goes straight to the host log
            // because the Serilog pipeline is now closed.
            Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
