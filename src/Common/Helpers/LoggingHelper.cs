/*
 * Appends each exception with the local time to EdiExporter.log in the application's base folder,
 * then adds a newline.
 */
using System;
using System.IO;

namespace Common.Helpers
{
    public static class LoggingHelper
    {
        public static void LogException(Exception Ex)
        {
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EdiExporter.log"),
                DateTime.Now + " " + Ex + Environment.NewLine);
        }
    }
}
