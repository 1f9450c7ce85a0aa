using System;
using PelveVio;
using UnityEngine;

/// <summary>
/// A module that is worked at debug mode for debug information display.
/// </summary>
public partial class Debug
{
    /// <summary>
    /// Chooses which logger Initialize creates: the editor logger, or one of the two device
    /// loggers.
    /// </summary>
    public enum Platform
    {
        Editor,
        DeviceDebug,
        DeviceRelease
    }

    /// <summary>
    /// Action to call the next time a stackless log is sent.
    /// Use this callback to print inside mobile devices outside of Debug.
    /// </summary>
    public static Action<string> OnStacklessLog;

    /// <summary>
    /// Called on a log message after host format.
    /// </summary>
    public static Action<string> OnLog;
    /// <summary>
    /// Callback invoked when logging is disposed.
    /// </summary>
    public static Action OnHaltLogging;
    /// <summary>
    /// The formatter for log messages.
    /// </summary>
    private static IFormatter format;
    /// <summary>
    /// The formatter for messages that should notify the host.
    /// </summary>
    private static IFormatter onLogFormatter;
    /// <summary>
    /// The filter.
    /// </summary>
    private static IFilter filter;
    /// <summary>
    /// The logger.
    /// </summary>
    private static IBaseLogger logger;

    /// <summary>
    /// Tag used for every call to print method without an explicit tag.
    /// </summary>
    private static string defaultTag;

    /// <summary>
    /// Current platform that is running the application.
    /// </summary>
    private static Platform platform = Platform.Editor;

    /// <summary>
    /// Indicates if stack traces should be printed or not.
    /// </summary>
    private static bool displayStackTraces = true;

    /// <summary>
    /// Initialize specific members of the logger.
    /// </summary>
    public static void Initialize(Platform platform, IFormatter format, IFilter filter, IFormatter onLogFormatter, string defaultTag, bool displayStackTraces)
    {
        // Fields are assigned first, then any null formatter, null filter or empty tag is replaced
        // with a basic default.
        Debug.filter = filter;
        Debug.format = format;
        Debug.onLogFormatter = onLogFormatter;
        Debug.defaultTag = defaultTag;
        Debug.platform = platform;

        Debug.displayStackTraces = displayStackTraces;

        if (format == null)
        {
            Debug.format = new BasicFormatter();
        }

        if (onLogFormatter == null)
        {
            Debug.onLogFormatter = new BasicFormatter();
        }
        if (filter == null)
        {
            Debug.filter = new BasicFilter();
        }

        if (string.IsNullOrEmpty(defaultTag))
        {
            Debug.defaultTag = "Default";
        }

        // Any platform value outside the three cases leaves the previous logger in place, which
        // may still be null.
        switch (platform)
        {
            case Platform.Editor:
            {
                logger = new EditorLogger();
                break;
            }
            case Platform.DeviceDebug:
            {
                logger = new DeviceDebugLogger();
                break;
            }
            case Platform.DeviceRelease:
            {
                logger = new DeviceReleaseLogger();
                break;
            }
        }
    }

    /// <summary>
    /// Print a log message using the required platform logger.
    /// </summary>
    private static void PrintLog(LogType type, string tag, string message, UnityEngine.Object context = null)
    {
        // Lazy setup: logging before Initialize uses basic defaults, with the last platform and
        // stack trace setting.
        if (filter == null || format == null || logger == null)
        {
            // The null arguments discard any custom formatter or filter, so a single null field
            // resets all of them.
            Initialize(platform, null, null, null, string.Empty, displayStackTraces);
        }
        
        // Rejected messages reach neither OnLog nor the logger.
        if (filter.CanDisplayMessage(tag, type, message) == false)
        {
            return;
        }

        // OnLog receives the raw message formatted by onLogFormatter, before format rewrites it
        // for display.
        CallOnLog(type, tag, message);

        message = format.FormatMessage(tag, message, type);

        // A formatter can return null to keep a message off the console after OnLog has already
        // received it.
        if(message != null)
        {
            // Only Log, Warning and Error are routed; any other LogType is dropped without output.
            switch (type)
            {
                case LogType.Log:
                {
                    logger.Debug(message, context, OnStacklessLog, displayStackTraces);
                    break;
                }
                case LogType.Warning:
                {
                    logger.Warning(message, context, OnStacklessLog, displayStackTraces);
                    break;
                }
                case LogType.Error:
                {
                    logger.Error(message, context, OnStacklessLog, displayStackTraces);
                    break;
                }
            }
        }        
    }

    /// <summary>
    /// onLogFormatter is only set by Initialize, so OnLog should be assigned after Initialize has
    /// run.
    /// </summary>
    private static void CallOnLog(LogType type, string tag, string message)
    {
        if(OnLog != null)
        {
            OnLog(onLogFormatter.FormatMessage(tag, message, type));
        }
    }

    /// <summary>
    /// OnHaltLogging runs before the listeners are cleared, so it can still send a final message
    /// through OnLog.
    /// </summary>
    public static void Dispose()
    {     
        if(OnHaltLogging != null)
        {
            OnHaltLogging();
        }

        OnLog = null;
        OnHaltLogging = null;
        // Clears any log callback registered with the engine; a callback registered by any code is
        // removed.
        Application.RegisterLogCallback(null);
    }

}
