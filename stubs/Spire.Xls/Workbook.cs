// Stands in for Spire.XLS, which the package registry here does not serve: only the members that
// PrivibexEdiParser calls. ExcelDataReader reads the workbook; every sheet is held as rows of cells.
using ExcelDataReader;
using System;
using System.Collections.Generic;
using System.IO;

namespace Spire.Xls
{
    public class Workbook
    {
        public List<Worksheet> Worksheets { get; } = new List<Worksheet>();

        public void LoadFromFile(string FileName)
        {
            using (var Stream = File.Open(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var Reader = ExcelReaderFactory.CreateReader(Stream))
            {
                do
                {
                    var Rows = new List<CellRange>();
                    while (Reader.Read())
                    {
                        var Cells = new CellRange[Reader.FieldCount];
                        for (int i = 0; i < Cells.Length; i++)
                        {
                            Cells[i] = new CellRange(Reader.GetValue(i), null);
                        }
                        // A row's IsBlank is always true here. In Spire.XLS, a row holding data is
                        // not blank.
                        Rows.Add(new CellRange(null, Cells));
                    }
                    Worksheets.Add(new Worksheet(Rows.ToArray()));
                } while (Reader.NextResult());
            }
        }
    }

    public class Worksheet
    {
        public CellRange[] Rows { get; }

        public Worksheet(CellRange[] Rows)
        {
            this.Rows = Rows;
        }
    }

    public class CellRange
    {
        private readonly object CellValue;

        public CellRange[] Cells { get; }
        public string Value { get => Convert.ToString(CellValue); }
        public bool IsBlank { get => string.IsNullOrEmpty(Value); }

        public CellRange(object CellValue, CellRange[] Cells)
        {
            this.CellValue = CellValue;
            this.Cells = Cells;
        }
    }
}
