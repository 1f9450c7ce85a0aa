/*
 * The tests drive the library's static Debug class. The constructor sends Console output into a
 * StringWriter and registers an engine log callback, and Setup initializes Debug with a platform,
 * formatter, filter, a tag formatter for OnLog, the default tag "Game" and the stack-trace flag,
 * then hooks OnLog and OnStacklessLog into lists. Each test then checks which of the four sinks
 * (OnLog, engine log, stackless callback, console) got a message. Dispose tears Debug down and
 * restores the console, since the state is static and shared by every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using PelveVio;
using UnityEngine;
using Xunit;

// The logger and the engine stand-in keep static state, so this assembly's tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The logging library's jobs, each through the global Debug class as the game calls it.
    /// </summary>
    public class PelveVioTests : IDisposable
    {
        /// <summary>
        /// Used as the OnLog formatter, so OnLog receives "tag|message", for example "Game|hello".
        /// </summary>
        private sealed class TagFormatter : IFormatter
        {
            public string FormatMessage(string tag, string message, LogType type) { return tag + "|" + message; }
        }

        /// <summary>
        /// Returning null keeps a message off every output, though OnLog still receives it.
        /// </summary>
        private sealed class NullFormatter : IFormatter
        {
            public string FormatMessage(string tag, string message, LogType type) { return null; }
        }

        private sealed class RejectFilter : IFilter
        {
            public bool CanDisplayMessage(string tag, LogType type, string message) { return false; }
        }

        private sealed class ThrowingFilter : IFilter
        {
            /// <summary>
            /// Any call fails the test, so a passing test shows the filter was never asked.
            /// </summary>
            public bool CanDisplayMessage(string tag, LogType type, string message) { throw new InvalidOperationException("filter used"); }
        }

        private readonly List<KeyValuePair<LogType, string>> engineLog = new List<KeyValuePair<LogType, string>>();
        private readonly List<string> onLog = new List<string>();
        private readonly List<string> stackless = new List<string>();
        private readonly StringWriter console = new StringWriter();
        /// <summary>
        /// Captured before the constructor redirects Console, so Dispose can put it back.
        /// </summary>
        private readonly TextWriter originalConsole = Console.Out;

        public PelveVioTests()
        {
            Console.SetOut(console);
            // Records the type and message text of each line that reaches the engine log, in
            // order; the stack trace is dropped.
            Application.RegisterLogCallback((condition, stackTrace, type) => engineLog.Add(new KeyValuePair<LogType, string>(type, condition)));
        }

        public void Dispose()
        {
            // OnStacklessLog is cleared by hand after Dispose, which the Dispose test shows
            // clearing OnLog and OnHaltLogging.
            Debug.Dispose();
            Debug.OnStacklessLog = null;
            Console.SetOut(originalConsole);
        }

        private void Setup(Debug.Platform platform, bool stackTraces, IFilter filter = null, IFormatter format = null)
        {
            // The format and filter go in before the OnLog formatter, in that order.
            Debug.Initialize(platform, format, filter, new TagFormatter(), "Game", stackTraces);
            Debug.OnLog = onLog.Add;
            Debug.OnStacklessLog = stackless.Add;
        }

        private static KeyValuePair<LogType, string> Entry(LogType type, string text) { return new KeyValuePair<LogType, string>(type, text); }

        [Fact]
        public void Editor_LogsEachLevelThroughOnLogAndFormatterToEngineLog()
        {
            Setup(Debug.Platform.Editor, false);
            GameObject context = new GameObject("ctx");

            Debug.Log("hello");
            Debug.LogWarning("hi", "Net");
            Debug.LogError("bad", context, "Store");

            Assert.Equal(new[] { "Game|hello", "Net|hi", "Store|bad" }, onLog);
            // The output format is "[Type]-[tag]: message"; a call without a tag takes the default
            // "Game".
            Assert.Equal(new[] { Entry(LogType.Log, "[Log]-[Game]: hello"), Entry(LogType.Warning, "[Warning]-[Net]: hi"), Entry(LogType.Error, "[Error]-[Store]: bad") }, engineLog);
            Assert.Empty(stackless);
        }

        [Fact]
        public void DeviceDebug_WithoutStackTraces_LogGoesToConsoleAndStacklessCallbackOnly()
        {
            Setup(Debug.Platform.DeviceDebug, false);

            Debug.Log("plain");

            Assert.Contains("[Log]-[Game]: plain", console.ToString());
            Assert.Equal(new[] { "[Log]-[Game]: plain" }, stackless);
            Assert.Empty(engineLog);
        }

        [Fact]
        public void DeviceDebug_WithStackTraces_LogGoesToEngineLog()
        {
            Setup(Debug.Platform.DeviceDebug, true);

            Debug.Log("traced");

            Assert.Equal(new[] { Entry(LogType.Log, "[Log]-[Game]: traced") }, engineLog);
            Assert.Empty(stackless);
        }

        [Fact]
        public void DeviceRelease_WithoutStackTraces_LogGoesToEngineLogAndStacklessCallback()
        {
            Setup(Debug.Platform.DeviceRelease, false);

            Debug.Log("release");

            Assert.Equal(new[] { Entry(LogType.Log, "[Log]-[Game]: release") }, engineLog);
            Assert.Equal(new[] { "[Log]-[Game]: release" }, stackless);
        }

        [Theory]
        [InlineData(Debug.Platform.DeviceDebug)]
        [InlineData(Debug.Platform.DeviceRelease)]
        public void DeviceLoggers_SendWarningsAndErrorsToEngineLogOnly(Debug.Platform platform)
        {
            Setup(platform, false);

            Debug.LogWarning("careful");
            Debug.LogError("broken");

            // Warnings and errors reach the engine log on both device platforms, never the
            // stackless callback.
            Assert.Equal(new[] { Entry(LogType.Warning, "[Warning]-[Game]: careful"), Entry(LogType.Error, "[Error]-[Game]: broken") }, engineLog);
            Assert.Empty(stackless);
        }

        [Fact]
        public void Log_WithoutInitialize_SetsUpDefaultsByItself()
        {
            // The state of a process in which Initialize never ran.
            foreach (string field in new[] { "filter", "format", "onLogFormatter", "logger", "defaultTag" })
            {
                // Each of the five private static fields is nulled through reflection; a null
                // target selects the static field.
                typeof(Debug).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            }

            Debug.LogWarning("early");
            // This second call sees the setup made by the first, so it carries the setup's own
            // default tag "Default" in place of "Game".
            Debug.Log("next");

            // The first call passed its (still unset) default tag before the setup ran.
            Assert.Equal(new[] { Entry(LogType.Warning, "[Warning]-[]: early"), Entry(LogType.Log, "[Log]-[Default]: next") }, engineLog);
        }

        [Fact]
        public void RejectingFilter_StopsOnLogAndOutput()
        {
            Setup(Debug.Platform.DeviceDebug, false, new RejectFilter());

            // The filter stops both calls before OnLog, so no sink sees them.
            Debug.Log("hidden");
            Debug.LogError("hidden too");

            Assert.Empty(onLog);
            Assert.Empty(engineLog);
            Assert.Empty(stackless);
            Assert.DoesNotContain("hidden", console.ToString());
        }

        [Fact]
        public void FormatterReturningNull_KeepsLineOffOutputAfterOnLogGotIt()
        {
            Setup(Debug.Platform.DeviceDebug, false, null, new NullFormatter());

            Debug.Log("quiet");
            Debug.LogError("quiet error");

            // OnLog still gets both messages, formatted by the TagFormatter; only the output side
            // is silenced.
            Assert.Equal(new[] { "Game|quiet", "Game|quiet error" }, onLog);
            Assert.Empty(engineLog);
            Assert.Empty(stackless);
            Assert.DoesNotContain("quiet", console.ToString());
        }

        [Fact]
        public void AssertFalse_LogsExceptionWithConditionText_AndDoesNotThrow()
        {
            Setup(Debug.Platform.Editor, true);

            Debug.Assert(true, "fine");
            Debug.Assert(false, "x");

            // A false condition becomes an Exception entry of the message followed by the
            // condition value; a true one logs nothing.
            Assert.Equal(new[] { Entry(LogType.Exception, "Exception: x False") }, engineLog);
        }

        [Fact]
        public void LogException_ReachesEngineLogUnformatted()
        {
            Setup(Debug.Platform.Editor, true);

            Debug.LogException(new InvalidOperationException("boom"));

            // Exceptions skip both formatters and OnLog: the entry is the type name and message.
            Assert.Equal(new[] { Entry(LogType.Exception, "InvalidOperationException: boom") }, engineLog);
            Assert.Empty(onLog);
        }

        [Fact]
        public void Dispose_RunsHaltLogging_ThenClearsCallbacksAndEngineCallback()
        {
            Setup(Debug.Platform.Editor, true);
            // The halt callback logs during Dispose, so "bye" reaches OnLog and the engine log;
            // the warning after Dispose only reaches the console.
            Debug.OnHaltLogging = () => Debug.Log("bye");

            Debug.Dispose();
            Debug.LogWarning("after");

            Assert.Equal(new[] { "Game|bye" }, onLog);
            Assert.Null(Debug.OnLog);
            Assert.Null(Debug.OnHaltLogging);
            Assert.Equal(new[] { Entry(LogType.Log, "[Log]-[Game]: bye") }, engineLog);
            Assert.Contains("[Warning]-[Game]: after", console.ToString());
        }

        [Fact]
        public void DrawLine_PassesToEngineWithoutFilterOrFormatter()
        {
            Setup(Debug.Platform.Editor, true, new ThrowingFilter(), new NullFormatter());

            // All three overloads pass straight to the engine's line drawing, so neither the
            // throwing filter nor the null formatter is used.
            Debug.DrawLine(Vector3.zero, Vector3.one, Color.red);
            Debug.DrawLine(Vector3.zero, Vector3.up, Color.green, 1f);
            Debug.DrawLine(Vector3.zero, Vector3.right, Color.blue, 1f, false);

            Assert.Empty(onLog);
            Assert.Empty(engineLog);
        }
    }
}
