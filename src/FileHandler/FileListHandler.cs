/*
 * Polls a shared list of file paths on a background thread and raises ProcessFile for each file
 * once it can be opened for reading. Start sets the Checking flag and launches the thread. Each
 * pass walks the list from the end, hands ready files to the handler, removes them, and then
 * sleeps two seconds. Stop clears the flag, so the loop ends after its current pass; Dispose also
 * aborts the thread. The readiness probe WaitForFile is shared with the static DeleteFile.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.IO;
using Common;
using Common.Configurations;

namespace EdiExporter.FileHandler
{
    public class FileListHandler : IDisposable
    {
        /// <summary>
        /// Handlers run on the polling thread, not the UI thread, and one must be attached before
        /// Start because the field is invoked directly.
        /// </summary>
        public EventHandler<ProcessFileEventArgs> ProcessFile;

        private bool Checking = false;
        private Thread CheckThread;
        private BindingList<string> FileList;

        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Checking = false;
                    CheckThread?.Abort();
                    CheckThread = null;
                }
                disposedValue = true;
            }
        }
        #endregion
        private static EdiExporterSettings EdiConfig { get => ConfigurationManager.GetEdiExporterSettings(); }
        public bool IsChecking { get => this.Checking; }

        public FileListHandler(BindingList<string> FileList)
        {
            this.FileList = FileList;
        }
        public void Start()
        {
            Checking = true;
            CheckThread = new Thread(CheckQueue);
            // As a background thread, it does not keep the process alive on exit.
            CheckThread.IsBackground = true;
            CheckThread.Start();
        }
        public void Stop()
        {
            Checking = false;
        }
        private void CheckQueue()
        {

            while (Checking)
            {
                // Walking backwards keeps the indexes of entries not yet visited valid when
                // RemoveAt drops the current one.
                for (int i = FileList.Count - 1; i >= 0; i--)
                {
                    string path = FileList[i];
                    if (WaitForFile(path))
                    {
                        // The path is removed only after the handler has returned.
                        ProcessFile(this, new ProcessFileEventArgs(path));
                        FileList.RemoveAt(i);

                    }
                }
                Thread.Sleep(2000);
            }
        }
        public static void DeleteFile(string FilePath)
        {
            // The file is deleted only if it becomes openable within the retry window; otherwise
            // the method returns without deleting.
            if (WaitForFile(FilePath))
            {
                File.Delete(FilePath);
            }
        }
        private static bool WaitForFile(string FilePath)
        {
            int Tries = 0;
            // Makes up to 10 attempts with a 250 ms sleep after each failure, so a locked or
            // missing file returns false after about 2.5 seconds.
            while (Tries < 10)
            {
                Tries++;
                bool Next = false;
                FileStream fs = null;

                try
                {
                    // Any exception, including one for a missing file, counts as not ready; a
                    // successful open means readers and writers in other processes still allow
                    // shared read access.
                    fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    return true;
                }
                catch
                {
                    Next = true;
                }
                finally
                {
                    // Runs on the success return too, so the probe never leaves the file open.
                    if (fs != null)
                        fs.Close();
                }

                if (Next)
                {
                    Thread.Sleep(250);
                    continue;
                }
            }
            return false;
        }
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
