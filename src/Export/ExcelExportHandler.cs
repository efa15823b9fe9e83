/*
 * Copies the rows of a WPF DataGrid into a single-sheet workbook with ClosedXML. Column headers go
 * on the first row and data rows follow. The grid must be assigned to ExcelexportGrid before
 * ExportToWorkSheet is called.
 */
using System.Data;
using System.Windows.Controls;
using ClosedXML.Excel;

namespace ValmeZo.Export
{
    internal static class ExcelExportHandler
    {
        /// <summary>
        /// Shared static state, read by ExportToWorkSheet; if it is still null there, the first
        /// access to Columns throws.
        /// </summary>
        internal static DataGrid ExcelexportGrid;

        /// <summary>
        /// Writes the rows of ExcelexportGrid under its column headers into a worksheet of an .xlsx file
        /// </summary>
        internal static void ExportToWorkSheet(string filePath)
        {
            using (XLWorkbook workbook = new XLWorkbook())
            {
                IXLWorksheet worksheet = workbook.Worksheets.Add("QSOs");
                // Worksheet cells are 1-based, so grid column 0 goes to row 1, column 1 (cell A1).
                for (int column = 0; column < ExcelexportGrid.Columns.Count; column++)
                {
                    worksheet.Cell(1, column + 1).Value = ExcelexportGrid.Columns[column].Header?.ToString();
                }
                int row = 2;
                foreach (object item in ExcelexportGrid.Items)
                {
                    // Items that are not DataRowView are skipped and do not advance the row
                    // counter, so no blank lines appear.
                    if (item is DataRowView rowView)
                    {
                        for (int column = 0; column < ExcelexportGrid.Columns.Count; column++)
                        {
                            // Each value is read through the column's SortMemberPath, used as the
                            // DataRowView field name, not through the header text.
                            worksheet.Cell(row, column + 1).Value = XLCellValue.FromObject(rowView[ExcelexportGrid.Columns[column].SortMemberPath]);
                        }
                        row++;
                    }
                }
                workbook.SaveAs(filePath);
            }
        }
    }
}
