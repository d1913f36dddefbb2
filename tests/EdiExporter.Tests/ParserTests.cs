/*
 * Runs both parsers on sample files and compares the shipments, flattened to pipe-joined lines,
 * with the expected rows in order. The 850 test seeds MST_JDE_PART first, so it needs the
 * configured database. Parallel test runs are turned off for the assembly because these tests and
 * ProgramTests share that database and the settings file.
 */
using Database.Entities;
using EdiExporter.FileHandler;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EdiExporter.Tests
{
    public class ParserTests
    {
        /// <summary>
        /// Sample files are read from a Data folder under the test run's base directory.
        /// </summary>
        public static string DataFile(string Name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", Name);

        /// <summary>
        /// Field order is customer, order, WELTAREN part, customer part, date to the minute,
        /// quantity. A null part prints as nothing between pipes, for example "PRIVIBEX|PV-7001||PX
        /// 100-A|2026-12-15 00:00|25".
        /// </summary>
        public static string[] Describe(IEnumerable<TRC_SHIPMENT_TRACKING> Shipments) =>
            Shipments.Select(S => string.Join("|", S.CUSTOMER, S.ORDER_NUMBER, S.WELTAREN_PART_NUMBER, S.CUST_PART_NUMBER,
                S.SCHED_SHIP_DTM.ToString("yyyy-MM-dd HH:mm"), S.SHIP_QUANTITY)).ToArray();

        /// <summary>
        /// Each 862 schedule becomes its own row with its time of day kept, e.g. ORD-5001 at 08:00
        /// and ORD-5002 at 14:00 on the same day.
        /// </summary>
        [Fact]
        public void Parse862ReadsEveryScheduledShipment()
        {
            Assert.Equal(new[]
            {
                "ACME MOTORS PLANT 2|ORD-5001|W-1001|AB 1001|2026-12-15 08:00|120",
                "ACME MOTORS PLANT 2|ORD-5002|W-1001|AB 1001|2026-12-15 14:00|60",
                "ACME MOTORS PLANT 2|ORD-5003|W-1001|AB 1001|2026-12-16 09:30|80",
                "ACME MOTORS PLANT 2|ORD-5004|W-2002|CD 2002|2026-12-17 10:30|40",
            }, Describe(new LornerenEdiParser().ParseEdi(DataFile("ACME_862_20261214.txt"))));
        }

        /// <summary>
        /// Each 830 item yields one row per date at midnight, grouped by item. The second file
        /// carries a different release number and only three dates for W-1001.
        /// </summary>
        [Fact]
        public void Parse830ReadsEveryItemsDatesInOrderWithTheirQuantitiesAndTrimmedPartNumbers()
        {
            Assert.Equal(new[]
            {
                "ACME MOTORS|REL-2026-50|W-1001|AB 1001|2026-12-21 00:00|100",
                "ACME MOTORS|REL-2026-50|W-1001|AB 1001|2026-12-28 00:00|200",
                "ACME MOTORS|REL-2026-50|W-1001|AB 1001|2027-01-04 00:00|300",
                "ACME MOTORS|REL-2026-50|W-1001|AB 1001|2027-01-11 00:00|400",
                "ACME MOTORS|REL-2026-50|W-1001|AB 1001|2027-01-18 00:00|500",
                "ACME MOTORS|REL-2026-50|W-2002|CD 2002|2026-12-22 00:00|15",
                "ACME MOTORS|REL-2026-50|W-2002|CD 2002|2026-12-29 00:00|25",
            }, Describe(new LornerenEdiParser().ParseEdi(DataFile("ACME_830_20261214.txt"))));
            Assert.Equal(new[]
            {
                "ACME MOTORS|REL-2026-51|W-1001|AB 1001|2026-12-21 00:00|100",
                "ACME MOTORS|REL-2026-51|W-1001|AB 1001|2026-12-28 00:00|200",
                "ACME MOTORS|REL-2026-51|W-1001|AB 1001|2027-01-04 00:00|300",
                "ACME MOTORS|REL-2026-51|W-2002|CD 2002|2026-12-22 00:00|15",
                "ACME MOTORS|REL-2026-51|W-2002|CD 2002|2026-12-29 00:00|25",
            }, Describe(new LornerenEdiParser().ParseEdi(DataFile("ACME_830_20261215.txt"))));
        }

        /// <summary>
        /// Resets the three customer parts so that AB 1001 maps to W-1001, CD 2002 maps to W-2002
        /// and ZZ 9999 has no mapping. The positional VALUES assume the table's column order is
        /// customer part first. No row is expected for ZZ 9999, and the dummy file must yield
        /// nothing.
        /// </summary>
        [Fact]
        public void Parse850LooksUpEachOrderLinesPartAndSkipsUnknownPartsAndDummyOrders()
        {
            TestDatabase.Execute("DELETE FROM MST_JDE_PART WHERE CUST_PART_NUMBER IN ('AB 1001', 'CD 2002', 'ZZ 9999');" +
                "INSERT INTO MST_JDE_PART VALUES ('AB 1001', 'W-1001'), ('CD 2002', 'W-2002')");
            Assert.Equal(new[]
            {
                "ACME MOTORS PLANT 2|PO-88001|W-1001|AB 1001|2026-12-15 00:00|150",
                "ACME MOTORS PLANT 2|PO-88001|W-2002|CD 2002|2026-12-18 00:00|75",
            }, Describe(new LornerenEdiParser().ParseEdi(DataFile("ACME_850_20261210.txt"))));
            Assert.Empty(new LornerenEdiParser().ParseEdi(DataFile("DUMMY_850_20261210.txt")));
        }

        /// <summary>
        /// Given a spreadsheet, the Lorneren parser must return an empty list rather than throw.
        /// </summary>
        [Fact]
        public void ParseEdiGivesNothingForAnUnknownTransactionSet()
        {
            Assert.Empty(new LornerenEdiParser().ParseEdi(DataFile("PRIVIBEX_20261214.xlsx")));
        }

        /// <summary>
        /// Privibex rows carry no WELTAREN part number and always fall at midnight.
        /// </summary>
        [Fact]
        public void PrivibexReadsTheSecondSheetUpToTheFirstBlankRow()
        {
            Assert.Equal(new[]
            {
                "PRIVIBEX|PV-7001||PX 100-A|2026-12-15 00:00|25",
                "PRIVIBEX|PV-7002||PX 200-B|2026-12-18 00:00|140",
            }, Describe(new PrivibexEdiParser().ParseEdi(DataFile("PRIVIBEX_20261214.xlsx"))));
        }
    }
}
