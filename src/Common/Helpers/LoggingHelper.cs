using System;
using System.IO;

namespace Common.Helpers
{
    public static class LoggingHelper
    {
        private static readonly object LogLock = new object();

        public static void LogException(Exception Ex)
        {
            lock (LogLock)
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EdiExporter.log"),
                    DateTime.Now + " " + Ex + Environment.NewLine);
            }
        }
    }
}
