/*
 * Checks that a started FileListHandler raises ProcessFile exactly once for a file already in its
 * list, and that the list then empties. Also checks that the static DeleteFile removes the file
 * from disk.
 */
using EdiExporter.FileHandler;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using Xunit;

namespace EdiExporter.Tests
{
    public class FileListHandlerTests
    {
        [Fact]
        public void StartHandsEachWaitingFileToProcessFileOnceAndDeleteFileRemovesIt()
        {
            string FilePath = Path.GetTempFileName();
            var FileList = new BindingList<string> { FilePath };
            var Processed = new List<string>();
            using (var Handler = new FileListHandler(FileList))
            {
                Handler.ProcessFile += (Sender, E) => Processed.Add(E.FilePath);
                Handler.Start();
                // Polls at most 100 times at 100 ms, about ten seconds, and stops early once the
                // list is empty.
                for (int i = 0; i < 100 && FileList.Count > 0; i++)
                {
                    Thread.Sleep(100);
                }
                Assert.Empty(FileList);
                Assert.Equal(new[] { FilePath }, Processed);
            }
            // DeleteFile is static, so it can be called after the handler has been disposed.
            FileListHandler.DeleteFile(FilePath);
            Assert.False(File.Exists(FilePath));
        }
    }
}
