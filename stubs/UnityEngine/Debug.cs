// Stand-in for Unity's Debug: each log call writes one line to Engine.Out with the simulated time.
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class Debug
    {
        internal static void Line(string text)
        {
            text = (text ?? "null").Replace("\r\n", " | ").Replace("\n", " | ").Replace("\r", " | ");
            // Unlike Unity's console, each entry here is a single line prefixed with simulated
            // time, with newlines replaced by separators.
            Engine.Out.WriteLine("[" + Engine.time.ToString("0.00", CultureInfo.InvariantCulture) + "] " + text);
        }

        static string Str(object o) => o == null ? "Null" : Convert.ToString(o, CultureInfo.InvariantCulture);

        public static void Log(object message) => Line(Str(message));
        public static void LogWarning(object message) => Line("Warning: " + Str(message));
        public static void LogError(object message) => Line("Error: " + Str(message));

        /// <summary>
        /// Only the first stack frame is printed, whereas Unity logs the whole trace.
        /// </summary>
        public static void LogException(Exception e)
        {
            while (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
            string where = "";
            if (e.StackTrace != null)
                foreach (string l in e.StackTrace.Split('\n'))
                {
                    string s = l.Trim();
                    if (s.Length == 0) continue;
                    int at = s.IndexOf(" in ");
                    where = " (" + (at > 0 ? s.Substring(0, at) : s) + ")";
                    break;
                }
            Line("Exception: " + e.GetType().Name + ": " + e.Message + where);
        }
    }
}
