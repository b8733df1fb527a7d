/*
 * Starts the logging system under a logs subfolder of the working directory. Only logger types
 * whose environment variable is set are enabled, and debug messages are always on.
 */
using RadialMenu.Utilities.Loggers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RhinoPlugin.Plugin.Services
{
    internal static class PluginLoggingBootstrapper
    {
        public static void Initialize(string workingDirectory)
        {
            string logsPath = Path.Combine(workingDirectory, "logs");
            List<LoggerType> enabledLoggers = ParseEnabledLoggers();
            LoggersManager.InitializeLoggers(logsPath, enabledLoggers, logDebugMessages: true);
        }

        private static List<LoggerType> ParseEnabledLoggers()
        {
            List<LoggerType> enabledLoggers = new List<LoggerType>();

            foreach (string envVarName in LoggersManager.LoggerTypeMap.Values)
            {
                string? value = Environment.GetEnvironmentVariable(envVarName);
                // Only the exact string "1" enables a logger; values such as "true" or " 1" leave
                // it off.
                if (value == "1")
                {
                    // Reverse lookup from the variable name back to the logger type it belongs to.
                    LoggerType loggerType = LoggersManager.LoggerTypeMap
                        .Where(pair => pair.Value == envVarName)
                        .Select(pair => pair.Key)
                        .FirstOrDefault();
                    enabledLoggers.Add(loggerType);
                }
            }

            return enabledLoggers;
        }
    }
}
