/*
 * Writes a SailPlay run message with its project name, release type and version, or a stop
 * message, to Serilog's static logger; neither method does anything else.
 */
using System;
using System.Collections.Generic;
using Serilog;

namespace Plugin.SailPlay
{
    public static class Main
    {
        public static void Run(Stack<IDisposable> subscriptions, string projectName, string releaseType, string releaseVersion)
        {
            Log.Information("SailPlay: run {ProjectName}, {ReleaseType}, {ReleaseVersion}", projectName, releaseType, releaseVersion);
        }

        public static void Stop()
        {
            Log.Information("SailPlay: stop");
        }
    }
}
