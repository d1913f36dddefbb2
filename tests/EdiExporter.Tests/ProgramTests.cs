/*
 * End-to-end tests through the real settings file and database. The first drives MainForm over
 * temporary customer folders and checks the inserted rows and the emptied folders. The second
 * drives EdiCustomersSettingsForm and checks what it saves. Both rewrite the settings file's
 * customer list.
 */
using Common.Configurations;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace EdiExporter.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Recreates the folder empty under the temp directory so files left by an earlier run
        /// cannot affect the counts.
        /// </summary>
        private static string NewFolder(string Name)
        {
            string Folder = Path.Combine(Path.GetTempPath(), "EdiExporterTests", Name);
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
            Directory.CreateDirectory(Folder);
            return Folder;
        }

        [Fact]
        public void FilesInEachEdiCustomersFolderBecomeShipmentRowsAndLeaveIt()
        {
            string Lorneren = NewFolder("Lorneren"), Privibex = NewFolder("Privibex"), Skipped = NewFolder("Skipped");
            // The settings are read first so the existing connection string is kept; only the
            // customer list is replaced.
            var Settings = ConfigurationManager.GetEdiExporterSettings();
            // Only ACME and PRIVIBEX pass StartProcessing's filter. OFF has type None and GONE's
            // folder does not exist, so Skipped's file must stay.
            Settings.Customers = new List<EdiCustomer>
            {
                new EdiCustomer { Name = "ACME", Folder = Lorneren, EdiType = "Lorneren" },
                new EdiCustomer { Name = "PRIVIBEX", Folder = Privibex, EdiType = "Privibex" },
                new EdiCustomer { Name = "OFF", Folder = Skipped, EdiType = "None" },
                new EdiCustomer { Name = "GONE", Folder = Path.Combine(Skipped, "Missing"), EdiType = "Lorneren" },
            };
            ConfigurationManager.SaveEdiExporterSettings(Settings);
            // Clears rows from earlier runs; each underscore in LIKE matches one character, e.g.
            // ORD-5001 to ORD-5009.
            TestDatabase.Execute("DELETE FROM TRC_SHIPMENT_TRACKING WHERE ORDER_NUMBER LIKE 'ORD-500_' OR ORDER_NUMBER LIKE 'PV-700_'");
            // Copied before the form exists, so this file is found by the initial folder scan; the
            // Privibex file is copied after Show and arrives through the watcher.
            File.Copy(ParserTests.DataFile("ACME_862_20261214.txt"), Path.Combine(Lorneren, "ACME_862_20261214.txt"));
            File.Copy(ParserTests.DataFile("ACME_862_20261214.txt"), Path.Combine(Skipped, "ACME_862_20261214.txt"));

            using (var Form = new MainForm())
            {
                // Show raises Load, which calls StartProcessing.
                Form.Show();
                File.Copy(ParserTests.DataFile("PRIVIBEX_20261214.xlsx"), Path.Combine(Privibex, "PRIVIBEX_20261214.xlsx"));
                // Up to 200 rounds of 100 ms, about twenty seconds. DoEvents runs the BeginInvoke
                // calls queued by AddFile. The loop ends once both folders are empty.
                for (int i = 0; i < 200 && Directory.GetFiles(Lorneren).Concat(Directory.GetFiles(Privibex)).Any(); i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(100);
                }
                // Closing raises FormClosing, which stops the watchers and disposes the handler.
                Form.Close();
            }

            Assert.Empty(Directory.GetFiles(Lorneren).Concat(Directory.GetFiles(Privibex)));
            Assert.Single(Directory.GetFiles(Skipped));
            // Rows come straight from the table with the order number first and are sorted by it;
            // a NULL WELTAREN part shows as an empty field.
            Assert.Equal(new[]
            {
                "ORD-5001|ACME MOTORS PLANT 2|W-1001|AB 1001|2026-12-15 08:00|120",
                "ORD-5002|ACME MOTORS PLANT 2|W-1001|AB 1001|2026-12-15 14:00|60",
                "ORD-5003|ACME MOTORS PLANT 2|W-1001|AB 1001|2026-12-16 09:30|80",
                "ORD-5004|ACME MOTORS PLANT 2|W-2002|CD 2002|2026-12-17 10:30|40",
                "PV-7001|PRIVIBEX||PX 100-A|2026-12-15 00:00|25",
                "PV-7002|PRIVIBEX||PX 200-B|2026-12-18 00:00|140",
            }, TestDatabase.Execute("SELECT ORDER_NUMBER, CUSTOMER, WELTAREN_PART_NUMBER, CUST_PART_NUMBER, to_char(SCHED_SHIP_DTM, 'YYYY-MM-DD HH24:MI'), SHIP_QUANTITY " +
                "FROM TRC_SHIPMENT_TRACKING WHERE ORDER_NUMBER LIKE 'ORD-500_' OR ORDER_NUMBER LIKE 'PV-700_' ORDER BY ORDER_NUMBER"));
        }

        [Fact]
        public void SettingsFormSavesTheCustomersAndKeepsTheConnectionString()
        {
            var Settings = ConfigurationManager.GetEdiExporterSettings();
            // Clearing first makes the saved list exactly the two rows added below.
            Settings.Customers.Clear();
            ConfigurationManager.SaveEdiExporterSettings(Settings);

            using (var Form = new EdiCustomersSettingsForm())
            {
                Form.Show();
                // Single throws unless the form has exactly one grid and one button among its
                // direct controls.
                var Grid = Form.Controls.OfType<DataGridView>().Single();
                // Cells are given in Name, Folder, EdiType order.
                Grid.Rows.Add("ACME", "/edi/acme", "Lorneren");
                Grid.Rows.Add("PRIVIBEX", "/edi/privibex", "Privibex");
                Form.Controls.OfType<Button>().Single().PerformClick();
            }

            var Saved = ConfigurationManager.GetEdiExporterSettings();
            // Saving customers must not change the connection string.
            Assert.Equal(Settings.ConnectionString, Saved.ConnectionString);
            Assert.Equal(new[] { "ACME|/edi/acme|Lorneren", "PRIVIBEX|/edi/privibex|Privibex" },
                Saved.Customers.Select(C => string.Join("|", C.Name, C.Folder, C.EdiType)));
        }
    }
}
