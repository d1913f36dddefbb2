/*
 * Main window that turns EDI files dropped into customer folders into shipment rows.
 * StartProcessing reads the settings, keeps only customers with a usable EDI type and an existing
 * folder, queues files already present and starts one FileSystemWatcher per folder.
 * FileListHandler is given the same bound list and raises ProcessFile for its entries. ProcessFile
 * finds the owning customer by folder, picks a parser by EDI type, inserts the rows, then deletes
 * the file. The Start/Stop button toggles this, and closing the form stops it.
 */
using Common.Configurations;
using Common.Helpers;
using Database.Repositories;
using EdiExporter.FileHandler;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace EdiExporter
{
    public class MainForm : Form
    {
        /// <summary>
        /// Bound to the ListBox as its DataSource, so it must only change on the UI thread; AddFile
        /// marshals for that reason.
        /// </summary>
        private readonly BindingList<string> FileList = new BindingList<string>();
        private readonly FileListHandler FileListHandler;
        private readonly List<FileSystemWatcher> Watchers = new List<FileSystemWatcher>();
        private readonly Button StartStopButton = new Button { Text = "Start", AutoSize = true };
        /// <summary>
        /// Replaced on each StartProcessing; ProcessFile searches it to find the customer that owns
        /// a file.
        /// </summary>
        private List<EdiCustomer> Customers = new List<EdiCustomer>();

        public MainForm()
        {
            Text = "EdiExporter";
            var CustomersButton = new Button { Text = "Customers", AutoSize = true };
            var Buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            Buttons.Controls.AddRange(new Control[] { StartStopButton, CustomersButton });
            Controls.Add(new ListBox { Dock = DockStyle.Fill, DataSource = FileList });
            Controls.Add(Buttons);

            FileListHandler = new FileListHandler(FileList);
            FileListHandler.ProcessFile += ProcessFile;
            StartStopButton.Click += StartStopButton_Click;
            CustomersButton.Click += CustomersButton_Click;
            Load += (Sender, E) => StartProcessing();
            FormClosing += MainForm_FormClosing;
        }

        #region Processing
        public void StartProcessing()
        {
            // A customer is kept only if its EdiType parses, case-sensitively, to a
            // CustomerEdiType other than None and its folder exists. A customer set to "None", or
            // one whose folder is missing, is dropped.
            Customers = ConfigurationManager.GetEdiExporterSettings().Customers
                .Where(C => Enum.TryParse(C.EdiType, out CustomerEdiType EdiType) && EdiType != CustomerEdiType.None && Directory.Exists(C.Folder))
                .ToList();
            foreach (var Customer in Customers)
            {
                // Files already waiting are queued before the watcher starts, since the watcher
                // reports only new creations.
                foreach (string FilePath in Directory.GetFiles(Customer.Folder))
                {
                    AddFile(FilePath);
                }
                var Watcher = new FileSystemWatcher(Customer.Folder);
                // The watcher raises Created on a worker thread, not the UI thread; AddFile
                // handles the switch.
                Watcher.Created += (Sender, E) => AddFile(E.FullPath);
                Watcher.EnableRaisingEvents = true;
                Watchers.Add(Watcher);
            }
            FileListHandler.Start();
            // The label follows the handler's actual state rather than being set to "Stop"
            // outright.
            StartStopButton.Text = FileListHandler.IsChecking ? "Stop" : "Start";
        }

        public void StopProcessing()
        {
            FileListHandler.Stop();
            // Disposing the watchers stops their events, and clearing the list stops a later Start
            // from keeping old watchers alongside new ones.
            Watchers.ForEach(W => W.Dispose());
            Watchers.Clear();
            StartStopButton.Text = FileListHandler.IsChecking ? "Stop" : "Start";
        }

        private void AddFile(string FilePath)
        {
            // BeginInvoke queues the call on the UI thread and returns at once; the duplicate
            // check then runs there.
            if (InvokeRequired)
            {
                BeginInvoke((Action)(() => AddFile(FilePath)));
            }
            else if (!FileList.Contains(FilePath))
            {
                FileList.Add(FilePath);
            }
        }

        private void ProcessFile(object Sender, ProcessFileEventArgs E)
        {
            try
            {
                string FilePath = Path.GetFullPath(E.FilePath);
                // Each customer's folder is joined with the file's name and compared as a full
                // path. For example, folder /edi/acme and file /edi/acme/x.txt match. If no
                // customer matches, First throws and the exception is logged.
                var Customer = Customers.First(C => Path.GetFullPath(Path.Combine(C.Folder, Path.GetFileName(FilePath))) == FilePath);
                // Only the exact text "Privibex" selects the Privibex parser; every other kept
                // type goes to the Lorneren parser.
                var Shipments = Customer.EdiType == CustomerEdiType.Privibex.ToString()
                    ? new PrivibexEdiParser().ParseEdi(E.FilePath)
                    : new LornerenEdiParser().ParseEdi(E.FilePath);
                using (var Repository = new TrcShipmentTrackingRepository())
                {
                    Repository.InsertShipments(Shipments);
                }
                // The file is deleted only after the insert has committed. Any failure before this
                // point is logged and leaves the file on disk.
                FileListHandler.DeleteFile(E.FilePath);
            }
            catch (Exception Ex)
            {
                LoggingHelper.LogException(Ex);
            }
        }
        #endregion

        #region Events
        private void StartStopButton_Click(object sender, EventArgs e)
        {
            if (FileListHandler.IsChecking)
            {
                StopProcessing();
            }
            else
            {
                StartProcessing();
            }
        }

        private void CustomersButton_Click(object sender, EventArgs e)
        {
            // Customers saved in this dialog take effect only when StartProcessing next reads the
            // settings.
            using (var SettingsForm = new EdiCustomersSettingsForm())
            {
                SettingsForm.ShowDialog(this);
            }
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Watchers and the handler are stopped before the handler is disposed.
            StopProcessing();
            FileListHandler.Dispose();
        }
        #endregion
    }
}
