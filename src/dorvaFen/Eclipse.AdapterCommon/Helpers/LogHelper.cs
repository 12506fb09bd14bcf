/*
 * Writes log lines to the console as local time in sortable format, then the level and the text;
 * WriteException adds the exception's ToString, stack trace included, after an optional message.
 */
using System;

namespace dorvaFen.Adapter.Common.Helpers
{
    public static class LogHelper
    {
        public static void WriteInfo(string message)
        {
            Write("INFO", message);
        }

        public static void WriteException(Exception ex)
        {
            Write("ERROR", ex.ToString());
        }

        public static void WriteException(Exception ex, string message)
        {
            Write("ERROR", message + " " + ex);
        }

        static void Write(string level, string text)
        {
            Console.WriteLine("{0:s} {1} {2}", DateTime.Now, level, text);
        }
    }
}
