/*
 * Carries the path of a file that FileListHandler found ready to process.
 */
using System;

namespace EdiExporter.FileHandler
{
    public class ProcessFileEventArgs : EventArgs
    {
        public string FilePath;
        public ProcessFileEventArgs(string FilePath)
        {
            this.FilePath = FilePath;
        }
    }
}
