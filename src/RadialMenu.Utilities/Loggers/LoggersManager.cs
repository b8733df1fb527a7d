using System;
using System.Collections.Generic;
using System.IO;

using NLog;
using NLog.Config;
using NLog.Targets;

using RadialMenu.Settings;

namespace RadialMenu.Utilities.Loggers;

/// <summary>
/// Every logger and target is named by its LoggerType's ToString(), and rules match on that name.
/// </summary>
public static class LoggersManager
{
    // Logger types to their environment variable name to be checked for being enabled

    public static Dictionary<LoggerType, string> LoggerTypeMap = new Dictionary<LoggerType, string>
    {
        {LoggerType.PERF, "RADIALMENU_PERF"},
        {LoggerType.ANIMATION, "RADIALMENU_ANIMATION"},
        {LoggerType.DRAWING, "RADIALMENU_DRAWING"},
        {LoggerType.MOUSE_EVENTS, "RADIALMENU_MOUSE_EVENTS"},
        {LoggerType.MENU_EVENTS, "RADIALMENU_MENU_EVENTS"},
    };

    public static Logger GetLogger(LoggerType type)
    {
        // The name must match a rule added in InitializeLoggers, or this logger writes nothing.
        return LogManager.GetLogger(type.ToString());
    }

    /// <summary>
    /// Initializes the application logger.
    /// </summary>
    /// <param name="rootLogsPath">Main radialmenu logs path</param>
    /// <param name="enabledLoggers">List of loggers to be enabled (e.g. perf, animations, drawing...)</param>
    /// <param name="logDebugMessages">Whether to log Debug messages</param>
    public static void InitializeLoggers(string rootLogsPath, List<LoggerType> enabledLoggers, bool logDebugMessages)
    {
        // Dictionary to store log file names for each logger type
        var loggersFiles = new Dictionary<LoggerType, string>();

        // Main configuration object to add the application logger configuration
        var config = new LoggingConfiguration();
        
        // Main app log file target
        var mainLogTarget = SetLogTargetFile(rootLogsPath, "radialmenu_logs_app.txt", LoggerType.APP_LOG);

        // Set-up extra loggers for performance, animations, and drawing logs if they were enabled
        if (enabledLoggers.Contains(LoggerType.PERF))
        {
            var perfLogTarget = SetLogTargetFile(rootLogsPath, "radialmenu_logs_performance.txt", LoggerType.PERF);
            // Trace to Fatal means this file takes every level, whatever logDebugMessages says.
            config.AddRule(LogLevel.Trace, LogLevel.Fatal, perfLogTarget, LoggerType.PERF.ToString());
            loggersFiles.Add(LoggerType.PERF, perfLogTarget.FileName.ToString());
        }
        
        if (enabledLoggers.Contains(LoggerType.ANIMATION))
        {
            var animationsLogTarget = SetLogTargetFile(rootLogsPath, "radialmenu_logs_animations.txt", LoggerType.ANIMATION);
            config.AddRule(LogLevel.Trace, LogLevel.Fatal, animationsLogTarget, LoggerType.ANIMATION.ToString());
            loggersFiles.Add(LoggerType.ANIMATION, animationsLogTarget.FileName.ToString());
        }
        
        if (enabledLoggers.Contains(LoggerType.DRAWING))
        {
            var drawingLogTarget = SetLogTargetFile(rootLogsPath, "radialmenu_logs_drawing.txt", LoggerType.DRAWING);
            config.AddRule(LogLevel.Trace, LogLevel.Fatal, drawingLogTarget, LoggerType.DRAWING.ToString());
            loggersFiles.Add(LoggerType.DRAWING, drawingLogTarget.FileName.ToString());
        }
        
        if (enabledLoggers.Contains(LoggerType.MOUSE_EVENTS))
        {
            // Mouse and menu events have no file of their own and share the main app file at the
            // same lowest level as APP_LOG.
            config.AddRule(logDebugMessages ? LogLevel.Debug : LogLevel.Info, LogLevel.Fatal, mainLogTarget, LoggerType.MOUSE_EVENTS.ToString());
            loggersFiles.Add(LoggerType.MOUSE_EVENTS, mainLogTarget.FileName.ToString());
        }

        if (enabledLoggers.Contains(LoggerType.MENU_EVENTS))
        {
            config.AddRule(logDebugMessages ? LogLevel.Debug : LogLevel.Info, LogLevel.Fatal, mainLogTarget, LoggerType.MENU_EVENTS.ToString());
            loggersFiles.Add(LoggerType.MENU_EVENTS, mainLogTarget.FileName.ToString());
        }

        // Add the main App log configuration anyway
        config.AddRule(logDebugMessages ? LogLevel.Debug : LogLevel.Info, LogLevel.Fatal, mainLogTarget, LoggerType.APP_LOG.ToString());
        
        // All rules must be added before this assignment; the start messages below rely on it.
        LogManager.Configuration = config;

        // Log a start message 
        GetLogger(LoggerType.APP_LOG).Info("Application logger initialized. Enabled logs are:");

        // Log the enabled logger types and their log files
        foreach (var enabledLoggerType in enabledLoggers)
        {
            // APP_LOG, or any type without a branch above, has no entry and prints "Unknown"; a
            // type listed twice prints twice.
            var fileName = loggersFiles.ContainsKey(enabledLoggerType) ? loggersFiles[enabledLoggerType] : "Unknown";
            GetLogger(LoggerType.APP_LOG).Info($"==> '{enabledLoggerType}' at {fileName}");
        }
        if (logDebugMessages)
        {
            GetLogger(LoggerType.APP_LOG).Info("==> Enabled logger for 'Debug messages'");
        }
    }

    /// <summary>
    /// Creates a log target file for a logger type
    /// </summary>
    /// <param name="rootLogPath">The main radialmenu logs path</param>
    /// <param name="fileName">The log file name</param>
    /// <param name="loggerType">The logger type name</param>
    /// <returns>The configured file target</returns>
    private static FileTarget SetLogTargetFile(string rootLogPath, string fileName, LoggerType loggerType)
    {
        var logFile = Path.Combine(rootLogPath, fileName);
        var fileTarget = new FileTarget(loggerType.ToString())
        {
            FileName = logFile
        };
        // A PERF entry reads "<longdate> [PERF] [Info] [Class.Method] text". Mouse and menu
        // entries show [APP_LOG], since the main target's layout is fixed to that name.
        fileTarget.Layout = "${longdate} [" + loggerType.ToString() + "] [${level}] [${callsite:includeNamespace=false}] ${message}";
        // Rolls over daily or above 10 MB (10 * 1024 * 1024 = 10485760 bytes), whichever comes
        // first.
        fileTarget.ArchiveEvery = FileArchivePeriod.Day;
        // Archives are capped at seven files and five days of age.
        fileTarget.MaxArchiveFiles = 7;
        fileTarget.ArchiveOldFileOnStartup = true;
        // 10MB
        fileTarget.ArchiveAboveSize = 10485760;// 10 * 1024 * 1024
        // 5 days (can be deleted after 5 days)
        fileTarget.MaxArchiveDays = 5;
        // Each run starts with an empty log.
        fileTarget.DeleteOldFileOnStartup = true;
        return fileTarget;
    }
}
