// Working replacement for the vendor framework's logging.
using System;

namespace Fensanix.Foundation.Diagnostics
{
    /// <summary>
    /// Logger of one type.
    /// </summary>
    public interface ILog
    {
        void Debug(object message, Exception exception);
        void Info(object message);
        void Info(object message, Exception exception);
        void Warn(object message);
        void Error(object message, Exception exception);
        void ErrorFormat(string format, params object[] args);
    }

    /// <summary>
    /// Hands out loggers. Nothing is written until an appender is set.
    /// </summary>
    public static class LogProvider
    {
        #region Private members

        private static readonly string[] s_levels = { "DEBUG", "INFO", "WARN", "ERROR" };
        private static int s_threshold = int.MaxValue;

        #endregion

        public static ILog GetLogger(Type type)
        {
            return new Logger(type.FullName);
        }

        /// <summary>
        /// Writes messages of the given level ("DEBUG", "INFO", "WARN", "ERROR") and above to the
        /// console.
        /// </summary>
        public static void SetConsoleAppender(string level)
        {
            int index = Array.IndexOf(s_levels, level.ToUpperInvariant());
            if (index < 0)
            {
                throw new ArgumentException("Unknown log level " + level, "level");
            }
            s_threshold = index;
        }

        #region Inner classes

        private class Logger : ILog
        {
            private readonly string m_name;

            public Logger(string name)
            {
                m_name = name;
            }

            public void Debug(object message, Exception exception)
            {
                Write(0, message, exception);
            }

            public void Info(object message)
            {
                Write(1, message, null);
            }

            public void Info(object message, Exception exception)
            {
                Write(1, message, exception);
            }

            public void Warn(object message)
            {
                Write(2, message, null);
            }

            public void Error(object message, Exception exception)
            {
                Write(3, message, exception);
            }

            public void ErrorFormat(string format, params object[] args)
            {
                Write(3, string.Format(format, args), null);
            }

            private void Write(int level, object message, Exception exception)
            {
                if (level < s_threshold)
                {
                    return;
                }
                Console.WriteLine("{0,-5} {1} - {2}{3}", s_levels[level], m_name, message, exception == null ? "" : Environment.NewLine + exception);
            }
        }

        #endregion
    }
}
