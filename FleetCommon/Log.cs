/*
 * Writes the program's log lines to the .NET trace listeners. Each line is a timestamp with
 * milliseconds, the level, a localised type name, the sender's class name and method, and the
 * message. SuppressError only marks its message before passing it to Write.
 */
using System;
using System.Diagnostics;

namespace FleetCommon
{
    /// <summary>
    /// The program's own trace: a line a call.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Whether the event log shows the servers' system records too.
        /// </summary>
        public static bool SystemLog;

        public static void Write(LogLevel level, LogType type, object sender, string method, string message)
        {
            // For example, a warning from FleetServer.Read comes out after the timestamp as "Warn
            // System FleetServer.Read: " and the message. A null sender leaves the class name
            // empty, so that part begins with the dot.
            Trace.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2} {3}.{4}: {5}", DateTime.Now,
                levelString(level), typeString(type), sender == null ? "" : sender.GetType().Name, method, message));
        }

        /// <summary>
        /// Writes an error that was expected and passed over.
        /// </summary>
        public static void SuppressError(LogLevel level, LogType type, object sender, string method, string message)
        {
            // The marker keeps such lines apart from real failures in the same trace.
            Write(level, type, sender, method, "(suppressed) " + message);
        }

        public static string levelString(LogLevel level)
        {
            return level.ToString();
        }

        public static string typeString(LogType type)
        {
            // Types with a resource text show it in the user's language. System and any value
            // outside the enum fall back to ToString, which gives the name or, for an undefined
            // value, the number.
            switch (type)
            {
                case LogType.General:
                    return Properties.Resources.LOG_GENERAL;
                case LogType.GPS:
                    return Properties.Resources.LOG_GPS;
                case LogType.Text:
                    return Properties.Resources.LOG_TEXT;
                case LogType.Video:
                    return Properties.Resources.LOG_VIDEO;
                case LogType.Voice:
                    return Properties.Resources.LOG_VOICE;
                case LogType.VoicePTT:
                    return Properties.Resources.LOG_VOICE_PTT;
                default:
                    return type.ToString();
            }
        }
    }
}
