/*
 * Loads a workbook with Spire.Xls and turns each row of the worksheet at index 1 into a shipment
 * row for customer PRIVIBEX.
 */
using Database.Entities;
using Spire.Xls;
using System;
using System.Collections.Generic;

namespace EdiExporter.FileHandler
{
    public class PrivibexEdiParser
    {
        public PrivibexEdiParser() { }

        public List<TRC_SHIPMENT_TRACKING> ParseEdi(string FilePath)
        {
            List<TRC_SHIPMENT_TRACKING> Shipments = new List<TRC_SHIPMENT_TRACKING>();
            Workbook workbook = new Workbook();

            workbook.LoadFromFile(FilePath);
            Worksheet sheet = workbook.Worksheets[1];

            // Row index 0 is skipped, and reading stops at the first row whose first cell is
            // blank, so rows below a gap are ignored.
            for (int i = 1; i < sheet.Rows.Length; i++)
            {
                CellRange Row = sheet.Rows[i];
                if (Row.Cells[0].IsBlank) break;

                TRC_SHIPMENT_TRACKING NewShipment = new TRC_SHIPMENT_TRACKING();
                // Columns 0, 4, 6 and 8 give order number, customer part, date and quantity, and
                // the Weltaren part number is left unset; an unparsable date or quantity throws
                // out of ParseEdi.
                NewShipment.ORDER_NUMBER = Row.Cells[0].Value.Trim();
                NewShipment.CUST_PART_NUMBER = Row.Cells[4].Value.Trim();
                NewShipment.CUSTOMER = "PRIVIBEX";
                NewShipment.SCHED_SHIP_DTM = DateTime.Parse(Row.Cells[6].Value);
                NewShipment.SHIP_QUANTITY = short.Parse(Row.Cells[8].Value);

                Shipments.Add(NewShipment);
            }
            return Shipments;
        }
    }
}
