using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace Office
{
    /// <summary>
    /// How a document opens: hidden for reading, visible for the user.
    /// </summary>
    public enum eVisible
    {
        visHidden = 0,
        visVisible = 1
    }

    /// <summary>
    /// A spreadsheet document (.xlsx, through EPPlus): the exports of 003 and 004 write into it, the
    /// spreadsheet makets of the mail server (006) are read from it. Cells count from 1.
    /// SetCellValue and SetRangeValue take (row, column); GetRangeValues takes its block as
    /// (left column, top row, right column, bottom row). Both hand the block over as an array
    /// indexed [row, column], so what SetRangeValue writes, GetRangeValues reads back as it was.
    /// </summary>
    public class ATableDocument
    {
        private ExcelPackage package;
        private ExcelWorksheet sheet;
        private string path;

        /// <summary>
        /// Returns a document, or null when no spreadsheet editor is available.
        /// </summary>
        public static ATableDocument GetInstance()
        {
            return new ATableDocument();
        }

        public string GetDefaultDocumentExt()
        {
            return "xlsx";
        }

        public string GetDefaultTemplateExtX()
        {
            return "xltx";
        }

        public string GetDefaultTemplateExt()
        {
            return "xlt";
        }

        /// <summary>
        /// A new empty workbook with one sheet.
        /// </summary>
        public void Create()
        {
            Close();
            package = new ExcelPackage();
            sheet = package.Workbook.Worksheets.Add("1");
            path = null;
        }

        /// <summary>
        /// Opens a workbook or a template from a file; its first sheet becomes the current one.
        /// The file itself is never written: Show saves a copy.
        /// </summary>
        public void Create(string fileName, int visibility)
        {
            Close();
            path = fileName;
            package = new ExcelPackage(new FileInfo(fileName));
            sheet = package.Workbook.Worksheets.FirstOrDefault() ?? package.Workbook.Worksheets.Add("1");
        }

        public void SetCellValue(int row, int col, object value)
        {
            sheet.Cells[row, col].Value = value;
        }

        public void SetCellTextFormat(int row, int col)
        {
            sheet.Cells[row, col].Style.Numberformat.Format = "@";
        }

        public void SetCellColor(int row, int col, Color color)
        {
            sheet.Cells[row, col].Style.Fill.PatternType = ExcelFillStyle.Solid;
            sheet.Cells[row, col].Style.Fill.BackgroundColor.SetColor(color);
        }

        /// <summary>
        /// Draws the borders of the cells of a row, from the first column up to col; weight 1 is
        /// thin, 2 medium, more is thick.
        /// </summary>
        public void SetRangeBorder(int row, int col, int weight)
        {
            ExcelBorderStyle style = weight <= 1 ? ExcelBorderStyle.Thin : weight == 2 ? ExcelBorderStyle.Medium : ExcelBorderStyle.Thick;
            var border = sheet.Cells[row, 1, row, Math.Max(col, 1)].Style.Border;
            border.Top.Style = border.Bottom.Style = border.Left.Style = border.Right.Style = style;
        }

        /// <summary>
        /// Writes values[i, j] (as the array counts) into the cell (row1 + i, col1 + j) of the block
        /// row1..row2, col1..col2.
        /// </summary>
        public void SetRangeValue(int row1, int col1, int row2, int col2, Array values)
        {
            int r0 = values.GetLowerBound(0), c0 = values.GetLowerBound(1);
            for (int i = 0; i <= row2 - row1 && i < values.GetLength(0); i++)
                for (int j = 0; j <= col2 - col1 && j < values.GetLength(1); j++)
                    sheet.Cells[row1 + i, col1 + j].Value = values.GetValue(r0 + i, c0 + j);
        }

        /// <summary>
        /// The values of the block from column left, row top to column right, row bottom, indexed
        /// [row, column] from 1: [1, 1] is the cell (top, left). Empty cells are null.
        /// </summary>
        public object[,] GetRangeValues(int left, int top, int right, int bottom)
        {
            int rows = Math.Max(bottom - top + 1, 0), cols = Math.Max(right - left + 1, 0);
            var result = (object[,])Array.CreateInstance(typeof(object), new[] { rows, cols }, new[] { 1, 1 });
            for (int r = 1; r <= rows; r++)
                for (int c = 1; c <= cols; c++)
                    result[r, c] = sheet.Cells[top + r - 1, left + c - 1].Value;
            return result;
        }

        /// <summary>
        /// Saves the document under a new name in the temporary folder and opens it with the
        /// program the system has for .xlsx, when there is one.
        /// </summary>
        public void Show()
        {
            string name = (path == null ? "table" : Path.GetFileNameWithoutExtension(path)) + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xlsx";
            string shown = Path.Combine(Path.GetTempPath(), name);
            package.SaveAs(new FileInfo(shown));
            try
            {
                Process.Start(shown);
            }
            catch (Exception)
            {
            }
        }

        public void Close()
        {
            if (package != null) package.Dispose();
            package = null;
            sheet = null;
        }

        public void Release()
        {
            Close();
            path = null;
        }
    }
}
