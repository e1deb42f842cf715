using System.Diagnostics;
using System.Reflection;
using NLog;

namespace ElvaLor.ClassesExtensions
{
    /// <summary>
    /// Provides Logger's (NLog.Logger or NLog.ILogger) extension methods:
    ///    TraceExit    For tracing exit from method to log file.
    ///    TraceEnter   For tracing enter to method to log file.
    /// </summary>
    public static class LoggerExtensions
    {
        /// <summary>
        /// Writes a Trace entry prefixed with the calling method's type and name, as
        /// "Namespace.Type.Method(): text".
        /// </summary>
        public static void TraceMethodText(this ILogger logger, string text)
        {
            // Frame 1 is whatever method called this one. GetMethod and ReflectedType can be null,
            // and null parts concatenate as empty strings.
            MethodBase callerMethodInfo = new StackFrame(1).GetMethod();
            logger.Trace(callerMethodInfo?.ReflectedType?.FullName + "." + callerMethodInfo?.Name + "(): " + text);
        }

        /// <summary>
        /// Trace method enter.
        /// </summary>
        /// <param name="logger">Logger.</param>
        public static void TraceEnter(this ILogger logger)
        {
            logger.TraceMethodText("Enter.");
        }

        /// <summary>
        /// Trace exit from method.
        /// </summary>
        /// <param name="logger">Logger.</param>
        public static void TraceExit(this ILogger logger)
        {
            logger.TraceMethodText("Exit.");
        }
    }
}
