// Stand-in for the mod loader's logging: sources, listeners, and the console lines "[Level  : Source] text".
using System;
using System.Collections.Generic;
using System.Linq;

namespace BepInEx.Logging
{
    [Flags]
    public enum LogLevel { None = 0, Fatal = 1, Error = 2, Warning = 4, Message = 8, Info = 16, Debug = 32, All = 63 }

    public class LogEventArgs : EventArgs
    {
        public object Data { get; }
        public LogLevel Level { get; }
        public ILogSource Source { get; }
        public LogEventArgs(object data, LogLevel level, ILogSource source) { Data = data; Level = level; Source = source; }
        public override string ToString() => $"[{Level,-7}:{Source.SourceName,10}] {Data}";
    }

    public interface ILogSource : IDisposable
    {
        string SourceName { get; }
        event EventHandler<LogEventArgs> LogEvent;
    }

    public interface ILogListener : IDisposable
    {
        void LogEvent(object sender, LogEventArgs eventArgs);
    }

    public class ManualLogSource : ILogSource
    {
        public string SourceName { get; }
        public event EventHandler<LogEventArgs> LogEvent;
        public ManualLogSource(string sourceName) { SourceName = sourceName; }
        public void Log(LogLevel level, object data) => LogEvent?.Invoke(this, new LogEventArgs(data, level, this));
        public void LogFatal(object data) => Log(LogLevel.Fatal, data);
        public void LogError(object data) => Log(LogLevel.Error, data);
        public void LogWarning(object data) => Log(LogLevel.Warning, data);
        public void LogMessage(object data) => Log(LogLevel.Message, data);
        public void LogInfo(object data) => Log(LogLevel.Info, data);
        public void LogDebug(object data) => Log(LogLevel.Debug, data);
        public void Dispose() => Logger.Sources.Remove(this);
    }

    /// <summary>Prints every line to the console as "[Info   : Source] text"; debug lines are left out.</summary>
    public class ConsoleLogListener : ILogListener
    {
        public void LogEvent(object sender, LogEventArgs e)
        {
            // The level filter here is fixed to drop only Debug, whereas the mod loader takes the
            // console's shown levels from its config file.
            if (e.Level == LogLevel.Debug) return;
            Console.WriteLine($"[{e.Level,-7}: {e.Source.SourceName}] {e.Data}");
        }

        public void Dispose() { }
    }

    public static class Logger
    {
        private static readonly ManualLogSource unityLog = new ManualLogSource("Unity Log");
        public static ICollection<ILogListener> Listeners { get; } = new List<ILogListener>();
        public static ICollection<ILogSource> Sources { get; } = new SourceCollection();

        static Logger()
        {
            Sources.Add(unityLog);
            UnityEngine.Application.logMessageReceived += (text, stack, type) =>
                unityLog.Log(type == UnityEngine.LogType.Log ? LogLevel.Info : type == UnityEngine.LogType.Warning ? LogLevel.Warning : LogLevel.Error, text);
        }

        public static ManualLogSource CreateLogSource(string sourceName)
        {
            var source = new ManualLogSource(sourceName);
            Sources.Add(source);
            return source;
        }

        internal static void Dispatch(object sender, LogEventArgs e)
        {
            foreach (var l in Listeners.ToArray()) l.LogEvent(sender, e);
        }

        private class SourceCollection : List<ILogSource>, ICollection<ILogSource>
        {
            void ICollection<ILogSource>.Add(ILogSource item)
            {
                if (Contains(item)) return;
                item.LogEvent += Dispatch;
                Add(item);
            }

            bool ICollection<ILogSource>.Remove(ILogSource item)
            {
                item.LogEvent -= Dispatch;
                return Remove(item);
            }
        }
    }
}
