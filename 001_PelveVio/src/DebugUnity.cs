using System;
using PelveVio;
using UnityEngine;

/// <summary>
/// Unity specific implementations and overridings. 
/// </summary>
public partial class Debug
{
    /// <summary>
    /// Logs an exception in case a condition is not true.
    /// </summary>
    /// <param name="condition">Condition expected to be true.</param>
    public static void Assert(bool condition)
    {
        // An empty message leaves only the appended condition text in the exception.
        TestAssert(condition, string.Empty);
    }

    /// <summary>
    /// Logs an exception with the given message in case a condition is not true.
    /// </summary>
    /// <param name="condition">Condition expected to be true.</param>
    /// <param name="message">Message to include in the exception.</param>
    public static void Assert(bool condition, string message)
    {
        TestAssert(condition, message);
    }

    /// <summary>
    /// Line drawing is passed straight to the engine, with no filter or formatter applied.
    /// </summary>
    public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depth_test)
    {
        UnityEngine.Debug.DrawLine(start, end, color, duration, depth_test);
    }

    public static void DrawLine(Vector3 start, Vector3 end, Color color)
    {
        UnityEngine.Debug.DrawLine(start, end, color);
    }

    public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
    {
        UnityEngine.Debug.DrawLine(start, end, color, duration);
    }

    /// <summary>
    /// Log message with default tag.
    /// </summary>
    /// <param name="message">Message to always print</param>
    public static void Log(object message)
    {
        // ToString is called before filtering, so a null message throws, and the call costs the
        // same even when the filter rejects it.
        PrintLog(LogType.Log, defaultTag, message.ToString());   
    }

    /// <summary>
    /// Log message with specified tag.
    /// </summary>
    /// <param name="message">Message to always print</param>
    /// <param name="tag">Tag to show</param>
    public static void Log(object message, string tag)
    {
        // A null or empty tag is passed on as it is; only Initialize falls back to "Default".
        PrintLog(LogType.Log, tag, message.ToString());
    }

    /// <summary>
    /// Log message with default tag and a context attached to it.Clicking on it will highlight a game object in the hierarchy.
    /// </summary>
    /// <param name="message">Message to always print</param>
    /// <param name="context">Context object to highlight</param>
    public static void Log(object message, UnityEngine.Object context)
    {
        // The context goes to the engine logger so a click on the entry can select that object.
        PrintLog(LogType.Log, defaultTag, message.ToString(), context);
    }

    /// <summary>
    /// Log message with a context attached to it. Clicking on it will highlight a game object in
    /// the hierarchy.
    /// </summary>
    /// <param name="message">Message to always print</param>
    /// <param name="context">Context object to highlight</param>
    /// <param name="tag">Tag to show</param>
    public static void Log(object message, UnityEngine.Object context, string tag)
    {
        PrintLog(LogType.Log, tag, message.ToString(), context);
    }

    /// <summary>
    /// Log warning with default tag.
    /// </summary>
    /// <param name="message">Message to always print</param>
    public static void LogWarning(object message)
    {
        PrintLog(LogType.Warning, defaultTag, message.ToString());
    }

    /// <summary>
    /// Log warning with specified tag.
    /// </summary>
    /// <param name="message">Message to always print</param>
    /// <param name="tag">Tag to show</param>
    public static void LogWarning(object message, string tag)
    {
        PrintLog(LogType.Warning, tag, message.ToString());
    }

    /// <summary>
    /// Log warning with default tag and a context attached to it.Clicking on it will highlight a game object in the hierarchy.
    /// </summary>
    /// <param name="message">Message to always print</param>
    /// <param name="context">Context object to highlight</param>
    public static void LogWarning(object message, UnityEngine.Object context)
    {
        PrintLog(LogType.Warning, defaultTag, message.ToString(), context);
    }


    /// <summary>
    /// Log error with default tag.
    /// </summary>
    /// <param name="message">Message to always print</param>
    public static void LogError(object message)
    {
        PrintLog(LogType.Error, defaultTag, message.ToString());
    }

    /// <summary>
    /// Log error with specified tag.
    /// </summary>
    /// <param name="message">Message to always print</param>
    /// <param name="tag">Tag to show</param>
    public static void LogError(object message, string tag)
    {
        PrintLog(LogType.Error, tag, message.ToString());
    }

    /// <summary>
    /// Log error with default tag and a context attached to it.Clicking on it will highlight a game object in the hierarchy.
    /// </summary>
    /// <param name="message">Message to always print</param>
    /// <param name="context">Context object to highlight</param>
    public static void LogError(object message, UnityEngine.Object context)
    {
        PrintLog(LogType.Error, defaultTag, message.ToString(), context);
    }

    /// <summary>
    /// Log error with specific tag and a context attached to it. Clicking on it will highlight 
    /// a game object in the hierarchy.
    /// </summary>
    /// <param name="message">Message to always print.</param>
    /// <param name="context">Context object to highlight.</param>
    /// <param name="tag">Tag to show.</param>
    public static void LogError(object message, UnityEngine.Object context, string tag)
    {
        PrintLog(LogType.Error, tag, message.ToString(), context);
    }

    /// <summary>
    /// Logs an exception to the console.
    /// </summary>
    /// <param name="e">Exception.</param>
    public static void LogException(System.Exception e)
    {
        // Exceptions bypass the filter, the formatters and OnLog and go straight to the engine
        // console.
        UnityEngine.Debug.LogException(e);
    }

    /// <summary>
    /// Prints error in case something goes wrong.
    /// </summary>
    /// <param name="conditionOK">Condition expected to be true.</param>
    /// <param name="message">Message to include in the exception.</param>
    private static void TestAssert(bool conditionOK, string message)
    {
        // The exception is only logged, never thrown, so execution continues after a failed
        // assert.
        if (!conditionOK)
        {
            // conditionOK is always false here, so the text always ends in " False", e.g. "x " +
            // false gives "x False".
            LogException(new Exception(message + " " + conditionOK));
        }
    }
}
