/*
 * Turns EDI text reports into TRC_SHIPMENT_TRACKING rows. It picks one of three line-by-line
 * parsers by whether the file path contains 862, 850 or 830. Each parser reads the whole file,
 * splits it on newline characters and scans for labelled lines. It carries the last customer,
 * order, part, quantity and date it saw in local variables until a line completes a shipment. The
 * 862 parser emits a row for each MUTUALLY DEFINED reference under a requested ship date, the 850
 * parser one for each requested ship date, and the 830 parser builds rows from pipe-separated date
 * and quantity columns for each item.
 */
using Common.Helpers;
using Database.Entities;
using Database.Repositories;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace EdiExporter.FileHandler
{
    public class LornerenEdiParser
    {
        public LornerenEdiParser() { }

        public List<TRC_SHIPMENT_TRACKING> ParseEdi(string FilePath)
        {
            // The whole path is tested, folder names included; a path holding more than one of
            // these numbers goes to the first match in this order.
            if (FilePath.Contains("862")) return Parse862(FilePath);
            if (FilePath.Contains("850")) return Parse850(FilePath);
            if (FilePath.Contains("830")) return Parse830(FilePath);



            // Any other path yields an empty list rather than an error.
            return new List<TRC_SHIPMENT_TRACKING>();
        }
        #region 862
        /// <summary>
        /// The outer loop tracks the current item and buyer's part. Each REQUESTED SHIP DATE/TIME
        /// line starts an inner scan that gathers quantity, order number and time for that date.
        /// Parts are used as they stand when the date line is reached, so item or part lines after
        /// it only affect later dates.
        /// </summary>
        private List<TRC_SHIPMENT_TRACKING> Parse862(string FilePath)
        {
            string OrderNum = string.Empty;
            string Customer = string.Empty;
            string WeltarenPart = string.Empty;
            string CustPart = string.Empty;
            string Quantity = string.Empty;
            string Date = string.Empty;
            string Time = string.Empty;


            List<TRC_SHIPMENT_TRACKING> Shipments = new List<TRC_SHIPMENT_TRACKING>();
            using (var Reader = new StreamReader(FilePath))
            {
                string[] Lines = Reader.ReadToEnd().Split('\n');

                // Line index 11 must hold the customer; the first non-empty piece around NAME is
                // used, with colons and commas turned into spaces. For example, "NAME: ACME, INC"
                // gives "ACME  INC". A file with fewer than 12 lines throws.
                Customer = Lines[11].Split(new string[] { "NAME" }, StringSplitOptions.RemoveEmptyEntries)[0]
                    .Replace(':', ' ')
                    .Replace(',', ' ')
                    .Trim();
                for (int i = 0; i < Lines.Length; i++)
                {
                    string line = Lines[i];
                    if (line.ToUpper().Contains("ITEM:"))
                    {
                        // Takes the text between the first and second colon and cuts it at any
                        // '['; for example, "Item: AB-123 [x]" gives "AB-123".
                        var item = line.Split(':')[1].Split('[')[0].Trim();
                        if (item != WeltarenPart)
                        {
                            WeltarenPart = item;
                        }
                    }

                    if (line.ToUpper().Contains("BUYER'S PART NUMBER"))
                    {
                        // The buyer's part is the last two space-separated tokens joined by one
                        // space; Trim drops the carriage return left by splitting CRLF text on
                        // '\n' only.
                        var part = line.Split(' '); CustPart = part[part.Length - 2].Trim() + " " + part[part.Length - 1].Trim();
                    }

                    if (line.ToUpper().Contains("REQUESTED SHIP DATE/TIME"))
                    {

                        // The remainder after the label becomes the date text, with the time
                        // appended to it later before DateTime.Parse reads it.
                        Date = line.ToUpper().Replace("REQUESTED SHIP DATE/TIME", "").Trim();

                        // Scans from the next line up to the next REQUESTED SHIP DATE/TIME line or
                        // the end of the file.
                        for (int j = i + 1; j < Lines.Length; j++)
                        {
                            string line2 = Lines[j];
                            if (line2.ToUpper().Contains("JUST IN TIME QUANTITY"))
                            {
                                // Keeps the text before any TIME: and before the first dot; for
                                // example, "JUST IN TIME QUANTITY: 150.00 TIME: 0800" gives "150".
                                Quantity = line2.ToUpper().Replace("JUST IN TIME QUANTITY:", "").Split(new string[] { "TIME:" }, StringSplitOptions.None)[0].Split('.')[0].Trim();

                            }



                            // The label must have exactly two spaces after the colon to match, and
                            // the last space-separated token is taken as the value; the same holds
                            // for the MUTUALLY DEFINED line below.
                            if (line2.ToUpper().Contains("REF NUMBER:  DEALER ORDER NUMBER"))
                            {
                                var nums = line2.Split(' '); OrderNum = nums[nums.Length - 1].Trim();
                            }
                            if (line2.ToUpper().Contains("REF NUMBER:  MUTUALLY DEFINED"))
                            {
                                var nums = line2.Split(' '); Time = nums[nums.Length - 1].Trim();

                                // Three- or four-digit times get a colon before the last two
                                // digits, so 930 becomes 9:30 and 1415 becomes 14:15; other
                                // lengths pass through unchanged.
                                if (Time.Length == 3)
                                {
                                    Time = Time.Insert(1, ":");
                                }
                                else if (Time.Length == 4)
                                {
                                    Time = Time.Insert(2, ":");
                                }


                                // A row is made only when all seven values are non-empty;
                                // otherwise this reference is skipped and the values carry on to
                                // the next one.
                                if (CheckShipmentValid(Customer, OrderNum, WeltarenPart, CustPart, Quantity, Date, Time))
                                {
                                    TRC_SHIPMENT_TRACKING NewShipment = new TRC_SHIPMENT_TRACKING();
                                    NewShipment.CUSTOMER = Customer.Trim();
                                    NewShipment.ORDER_NUMBER = OrderNum.Trim();
                                    NewShipment.WELTAREN_PART_NUMBER = WeltarenPart.Trim();
                                    NewShipment.CUST_PART_NUMBER = CustPart.Trim();
                                    // Non-numeric text, or a value outside the short range, throws
                                    // here, and the exception leaves ParseEdi.
                                    NewShipment.SHIP_QUANTITY = short.Parse(Quantity);
                                    NewShipment.SCHED_SHIP_DTM = DateTime.Parse(Date + " " + Time);

                                    Shipments.Add(NewShipment);

                                    // Only time and quantity are cleared, so each further
                                    // reference under the same date needs its own pair but reuses
                                    // the order number, date and parts.
                                    Time = string.Empty;
                                    Quantity = string.Empty;
                                }
                            }

                            if (line2.ToUpper().Contains("REQUESTED SHIP DATE/TIME"))
                            {
                                // Clears the values for this date and ends the scan; the outer
                                // loop later reaches this same line and starts a fresh scan from
                                // it.
                                Date = string.Empty;
                                Time = string.Empty;
                                Quantity = string.Empty;
                                OrderNum = string.Empty;
                                break;

                            }
                        }
                    }
                }
            }
            return Shipments;
        }
        /// <summary>
        /// Whitespace-only values pass; only null or empty ones fail.
        /// </summary>
        private bool CheckShipmentValid(string Customer, string OrderNum, string WeltarenPart, string CustPart, string Quantity, string Date, string Time)
        {
            if (string.IsNullOrEmpty(Customer) || string.IsNullOrEmpty(OrderNum) || string.IsNullOrEmpty(WeltarenPart) ||
                string.IsNullOrEmpty(CustPart) || string.IsNullOrEmpty(Quantity) || string.IsNullOrEmpty(Date) || string.IsNullOrEmpty(Time))
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Builds rows from parallel lists. Each non-blank date at index i is joined with Times[i],
        /// and a row is made for each parsed date whose SecondTimes entry is not ":00:00". That row
        /// takes the order number at the same index and the quantity at that index, or 0. The input
        /// lists other than SecondTimes are then cleared. An exception is logged, and the rows
        /// added before it are returned.
        /// </summary>
        private List<TRC_SHIPMENT_TRACKING> Build862Shipments(string Customer, string CustPartNum, string WeltarenPartNum,
          List<string> OrderNumbers, List<string> Times, List<string> SecondTimes, List<string> Dates, List<string> Quantities)
        {
            List<TRC_SHIPMENT_TRACKING> Shipments = new List<TRC_SHIPMENT_TRACKING>();
            try
            {
                if (Dates != null)
                {

                    List<DateTime> tmpDates = new List<DateTime>();

                    for (int i = 0; i < Dates.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(Dates[i]) & !string.IsNullOrWhiteSpace(Dates[i]))
                        {
                            if (Times.Count > i)
                            {
                                tmpDates.Add(DateTime.Parse(Dates[i] + " " + Times[i]));
                            }
                        }
                    }

                    List<short> tmpQuantities = new List<short>();

                    foreach (string Quantity in Quantities)
                    {
                        if (!string.IsNullOrEmpty(Quantity) & !string.IsNullOrWhiteSpace(Quantity))
                        {
                            tmpQuantities.Add(short.Parse(Quantity));
                        }
                    }
                    for (int i = 0; i < tmpDates.Count; i++)
                    {
                        if (SecondTimes[i].Trim() != ":00:00")
                        {
                            TRC_SHIPMENT_TRACKING NewShipment = new TRC_SHIPMENT_TRACKING();
                            NewShipment.CUSTOMER = Customer;
                            NewShipment.ORDER_NUMBER = OrderNumbers[i];
                            NewShipment.WELTAREN_PART_NUMBER = WeltarenPartNum;
                            NewShipment.CUST_PART_NUMBER = CustPartNum;
                            NewShipment.SCHED_SHIP_DTM = tmpDates[i];
                            NewShipment.SHIP_QUANTITY = tmpQuantities.Count > i ? tmpQuantities[i] : (short)0;

                            Shipments.Add(NewShipment);
                        }
                    }
                    OrderNumbers.Clear();
                    Times.Clear();
                    Dates.Clear();
                    Quantities.Clear();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.LogException(ex);
            }
            return Shipments;
        }
        #endregion
        #region 850
        /// <summary>
        /// Purchase order, buyer's part and quantity lines set the current values, and each
        /// REQUESTED SHIP DATE: line ends a line item. The customer and order number carry over to
        /// the next item, while part, quantity and date start empty.
        /// </summary>
        private List<TRC_SHIPMENT_TRACKING> Parse850(string FilePath)
        {
            string OrderNum = string.Empty;
            string Customer = string.Empty;
            string WeltarenPart = string.Empty;
            string CustPart = string.Empty;
            string Quantity = string.Empty;
            string Date = string.Empty;

            List<TRC_SHIPMENT_TRACKING> Shipments = new List<TRC_SHIPMENT_TRACKING>();
            using (var Reader = new StreamReader(FilePath))
            {
                string[] Lines = Reader.ReadToEnd().Split('\n');
                // If the text on line index 2, taken before the first colon and before any "Rgn",
                // contains DUMMY in any case, the file yields no rows.
                if (Lines[2].Split(new string[] { ":" }, StringSplitOptions.None)[0].Split(new string[] { "Rgn" }, StringSplitOptions.None)[0].Trim().ToUpper().Contains("DUMMY"))
                {
                    return Shipments;
                }
                // The customer is the text after the first NAME on line index 9, with colons
                // removed; a line without NAME throws.
                Customer = Lines[9].Split(new string[] { "NAME" }, StringSplitOptions.None)[1].Replace(":", "").Trim();
                for (int i = 0; i < Lines.Length; i++)
                {
                    string line = Lines[i];
                    if (line.ToUpper().Contains("PURCHASE ORDER NUMBER:"))
                    {
                        // Takes the text between the first and second colon, so a value containing
                        // a colon is cut there; the same applies to quantity and date below.
                        OrderNum = line.Split(':')[1].Trim();
                    }

                    if (line.ToUpper().Contains("BUYER'S PART NUMBER"))
                    {
                        var part = line.Split(' '); CustPart = part[part.Length - 2].Trim() + " " + part[part.Length - 1].Trim();
                        // When the lookup throws, the helper returns an empty string, and the
                        // check below then drops this item.
                        WeltarenPart = GetWeltarenPartNumber(CustPart);
                    }

                    if (line.ToUpper().Contains("QUANTITY ORDERED:"))
                    {
                        Quantity = line.Split(':')[1].Trim();
                    }

                    if (line.ToUpper().Contains("REQUESTED SHIP DATE:"))
                    {
                        Date = line.Split(':')[1].Trim();
                        // Any null or empty value skips the row; the clearing below still runs, so
                        // an incomplete item does not leak into the next one.
                        if (!new[] { Customer, OrderNum, WeltarenPart, CustPart, Quantity, Date }.Any(string.IsNullOrEmpty))
                        {
                            TRC_SHIPMENT_TRACKING NewShipment = new TRC_SHIPMENT_TRACKING();
                            NewShipment.CUSTOMER = Customer;
                            NewShipment.ORDER_NUMBER = OrderNum;
                            NewShipment.WELTAREN_PART_NUMBER = WeltarenPart;
                            NewShipment.CUST_PART_NUMBER = CustPart;
                            // Only whole numbers in the short range parse here; "10.00", for
                            // example, throws.
                            NewShipment.SHIP_QUANTITY = short.Parse(Quantity);
                            NewShipment.SCHED_SHIP_DTM = DateTime.Parse(Date);

                            Shipments.Add(NewShipment);
                        }
                        WeltarenPart = string.Empty;
                        CustPart = string.Empty;
                        Quantity = string.Empty;
                        Date = string.Empty;
                    }
                }
                return Shipments;
            }
        }
        #endregion
        #region 830

        /// <summary>
        /// REFERENCE NUM: sets the order number, and the first NAME piece without NTN sets the
        /// customer. Each ITEM: line first builds the rows of the previous item and then takes the
        /// new part. A DATE line and the quantity line under it supply pipe-separated columns,
        /// extended by further DATE lines five lines apart. The last item is built on the final
        /// line.
        /// </summary>
        private List<TRC_SHIPMENT_TRACKING> Parse830(string FilePath)
        {
            string OrderNum = string.Empty;
            string Customer = string.Empty;
            string WeltarenPart = string.Empty;
            string CustPart = string.Empty;
            string Quantity = string.Empty;
            string[] Dates = null;
            string[] Quantities = null;


            List<TRC_SHIPMENT_TRACKING> Shipments = new List<TRC_SHIPMENT_TRACKING>();
            using (var Reader = new StreamReader(FilePath))
            {
                string[] Lines = Reader.ReadToEnd().Split('\n');
                for (int i = 0; i < Lines.Length; i++)
                {
                    string line = Lines[i];
                    if (line.ToUpper().Contains("REFERENCE NUM:"))
                    {
                        // An item's rows use whichever order number was read last when they are
                        // built, which happens at the next ITEM: line or on the final line.
                        OrderNum = line.ToUpper().Replace("REFERENCE NUM:", "").Trim();
                    }

                    // The test ignores case, but the split is on upper-case NAME only; the first
                    // piece without NTN sets the customer, and once set it is never replaced.
                    if (line.ToUpper().Contains("NAME"))
                    {
                        foreach (var PartyName in line.Split(new string[] { "NAME" }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            if (!PartyName.ToUpper().Contains("NTN") && string.IsNullOrEmpty(Customer))
                            {
                                Customer = PartyName.Replace(':', ' ').Replace(',', ' ').Trim();
                            }
                        }
                    }
                    if (line.ToUpper().Contains("ITEM:"))
                    {
                        // The rows are built before this line changes the part, so they carry the
                        // previous item's part numbers; clearing the arrays prevents building them
                        // twice.
                        if (Dates != null & Quantities != null)
                        {
                            var NewShipments = this.Build830Shipments(Customer, OrderNum, CustPart, WeltarenPart, Dates, Quantities);
                            Shipments.AddRange(NewShipments);
                            Dates = null;
                            Quantities = null;
                        }
                        // The part is the text before the first B/P with a case-sensitive "Item:"
                        // removed, and a blank result keeps the previous part. For example, "Item:
                        // AB-1 [x] B/P 9" gives "AB-1 [x]", which Build830Shipments later cuts at
                        // the bracket.
                        var items = line.Split(new string[] { "B/P" }, StringSplitOptions.RemoveEmptyEntries);
                        if (!string.IsNullOrWhiteSpace(items[0].Replace("Item:", "").Trim()) && !string.IsNullOrEmpty(items[0].Replace("Item:", "").Trim()))
                            WeltarenPart = items[0].Replace("Item:", "").Trim();

                    }
                    if (line.ToUpper().Contains("BUYER'S PART NUMBER"))
                    {
                        var part = line.Split(' ');
                        CustPart = part[part.Length - 2].Trim() + " " + part[part.Length - 1].Trim();

                    }

                    // A date row has at least six characters and DATE in its first five, and the
                    // line five above must not also start that way, which excludes continuation
                    // rows. Its quantities are on the next line. Both lines are split on '|' after
                    // the first colon.
                    if (line.Length >= 6 && line.Substring(0, 5).ToUpper().Contains("DATE") && !Lines[i - 5].Substring(0, 5).ToUpper().Contains("DATE"))
                    {
                        Dates = line.Split(new string[] { ":" }, StringSplitOptions.None)[1].Split(new string[] { "|" }, StringSplitOptions.None);
                        Quantities = Lines[i + 1].Split(new string[] { ":" }, StringSplitOptions.None)[1].Split(new string[] { "|" }, StringSplitOptions.None);

                        for (int j = i; j + 5 < Lines.Length && Lines[j + 5].Length >= 6 && Lines[j + 5].Substring(0, 5).ToUpper().Contains("DATE"); j += 5)
                        {
                            string line2 = Lines[j + 5];
                            if (line2.Length >= 6 && line2.Substring(0, 5).ToUpper().Contains("DATE"))
                            {
                                Dates = Dates.Concat(line2.Split(new string[] { ":" }, StringSplitOptions.None)[1].Split(new string[] { "|" }, StringSplitOptions.None)).ToArray();
                                Quantities = Quantities.Concat(Lines[j + 6].Split(new string[] { ":" }, StringSplitOptions.None)[1].Split(new string[] { "|" }, StringSplitOptions.None)).ToArray();
                            }
                        }
                    }
                    // On the final line, the pending columns are built, since no further ITEM:
                    // line will flush them.
                    if (i == Lines.Length - 1 && Dates != null & Quantities != null)
                    {
                        var NewShipments = this.Build830Shipments(Customer, OrderNum, CustPart, WeltarenPart, Dates, Quantities);
                        Shipments.AddRange(NewShipments);
                    }
                }
            }
            return Shipments;
        }
        /// <summary>
        /// Turns one item's date and quantity columns into rows sorted by date. Blank date cells
        /// are dropped together with their quantity, and a missing or blank quantity becomes 0. A
        /// date or quantity that fails to parse throws before any row is added, so it is logged and
        /// the item yields no rows.
        /// </summary>
        private List<TRC_SHIPMENT_TRACKING> Build830Shipments(string Customer, string OrderNumber, string CustPartNum, string WeltarenPartNum,
          string[] Dates, string[] Quantities)
        {
            List<TRC_SHIPMENT_TRACKING> Shipments = new List<TRC_SHIPMENT_TRACKING>();
            try
            {
                if (Dates != null)
                {

                    List<DateTime> tmpDates = new List<DateTime>();

                    foreach (string Date in Dates)
                    {
                        if (!string.IsNullOrEmpty(Date) & !string.IsNullOrWhiteSpace(Date))
                        {
                            tmpDates.Add(DateTime.Parse(Date));
                        }
                    }

                    List<short> tmpQuantities = new List<short>();

                    for (int j = 0; j < Dates.Length; j++)
                    {
                        // Quantities may be shorter than Dates; a missing position becomes null
                        // and then 0.
                        string Quantity = j < Quantities.Length ? Quantities[j] : null;
                        if (!string.IsNullOrEmpty(Dates[j]) & !string.IsNullOrWhiteSpace(Dates[j]))
                        {
                            tmpQuantities.Add(string.IsNullOrWhiteSpace(Quantity) ? (short)0 : short.Parse(Quantity));
                        }
                    }
                    // Dates are paired with their quantities by position before sorting, so each
                    // quantity stays with its date. For example, a later date L with 40, an
                    // earlier date E with 25 and a blank cell give E with 25, then L with 40.
                    // OrderBy is stable, so equal dates keep file order.
                    tmpQuantities = tmpDates.Zip(tmpQuantities, (D, Q) => new { D, Q }).OrderBy(P => P.D).Select(P => P.Q).ToList();
                    tmpDates = tmpDates.OrderBy(S => S).ToList();
                    for (int i = 0; i < tmpDates.Count; i++)
                    {
                        TRC_SHIPMENT_TRACKING NewShipment = new TRC_SHIPMENT_TRACKING();
                        NewShipment.CUSTOMER = Customer;
                        NewShipment.ORDER_NUMBER = OrderNumber;
                        // A part with '[' after its first character is cut before it, so "AB-1
                        // [x]" becomes "AB-1"; a part starting with '[' is kept whole.
                        if (WeltarenPartNum.Contains("[") && WeltarenPartNum.IndexOf("[") > 0)
                        {
                            NewShipment.WELTAREN_PART_NUMBER = WeltarenPartNum.Split('[')[0].Trim();
                        }
                        else
                        {
                            NewShipment.WELTAREN_PART_NUMBER = WeltarenPartNum;
                        }
                        NewShipment.CUST_PART_NUMBER = CustPartNum;
                        NewShipment.SCHED_SHIP_DTM = tmpDates[i];
                        NewShipment.SHIP_QUANTITY = tmpQuantities.Count > i ? tmpQuantities[i] : (short)0;

                        Shipments.Add(NewShipment);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.LogException(ex);
            }
            return Shipments;
        }
        #endregion
        #region Helpers
        /// <summary>
        /// Uses a new repository for each call and always disposes it. Any exception is logged and
        /// becomes an empty string, which Parse850 treats as a missing part.
        /// </summary>
        private string GetWeltarenPartNumber(string CustomerPartNumber)
        {
            MstJdePartRepository repo = null;
            try
            {
                repo = new MstJdePartRepository();
                return repo.FindWELTARENPartNumber(CustomerPartNumber);
            }
            catch (Exception ex)
            {
                LoggingHelper.LogException(ex);
            }
            finally
            {
                repo?.Dispose();
            }
            return string.Empty;
        }
        #endregion
    }
}
