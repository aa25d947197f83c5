// Stand-in for the maker's NLog for Unity (sschmid-style, not NuGet NLog): named loggers whose messages at or above
// LoggerFactory.globalLogLevel go to every added appender, or to the console as "[LEVEL] Name: message" when none is.
using System;

namespace NLog
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warn,
        Error
    }

    public delegate void LogDelegate(Logger logger, LogLevel logLevel, string message);

    public class Logger
    {
        public readonly string name;

        public Logger(string name)
        {
            this.name = name;
        }
    }

    public class Log : Logger
    {
        private Log(string name) : base(name)
        {
        }

        public static Log Logger<T>()
        {
            return new Log(typeof(T).Name);
        }

        public void Debug(string format, params object[] args)
        {
            LoggerFactory.Write(this, LogLevel.Debug, format, args);
        }

        public void Info(string format, params object[] args)
        {
            LoggerFactory.Write(this, LogLevel.Info, format, args);
        }

        public void Warn(string format, params object[] args)
        {
            LoggerFactory.Write(this, LogLevel.Warn, format, args);
        }

        public void Error(string format, params object[] args)
        {
            LoggerFactory.Write(this, LogLevel.Error, format, args);
        }
    }

    public static class LoggerFactory
    {
        public static LogLevel globalLogLevel = LogLevel.Debug;
        private static LogDelegate appenders;

        public static void AddAppender(LogDelegate appender)
        {
            appenders += appender;
        }

        public static void RemoveAppender(LogDelegate appender)
        {
            appenders -= appender;
        }

        public static void Reset()
        {
            appenders = null;
        }

        public static void Write(Logger logger, LogLevel level, string format, object[] args)
        {
            if (level < globalLogLevel)
            {
                return;
            }
            var message = args != null && args.Length > 0 ? string.Format(format, args) : format;
            var current = appenders;
            if (current != null)
            {
                current(logger, level, message);
            }
            else
            {
                Console.WriteLine("[" + level.ToString().ToUpperInvariant() + "] " + logger.name + ": " + message);
            }
        }
    }
}
