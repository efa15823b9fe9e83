using System.Collections.Generic;
using System.Windows.Forms;

namespace ValmeZo.Export
{
    internal static class DataExport
    {
        public static bool isXMLexport = false;
        public static bool isExcelexport = false;
        public static List<string> SelectedForExport = new List<string>();
        public static List<int> exportList = new List<int>();

        internal static void GenerateXmlList()
        {
            foreach (var item in SelectedForExport)
            {
                if (int.TryParse(item, out int parseResult))
                {
                    exportList.Add(parseResult);
                }
                else
                {
                    MessageBox.Show(item, "Could not convert to int for Export List",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                
            }
        } // ende GenerateXmlList
        internal static void ClearXmlList()
        {
            if(exportList != null)
            {
                exportList.Clear();
            }
        }
        internal static void GenerateExcelList(string filePath)
        {
            ExcelExportHandler.ExportToWorkSheet(filePath);
        }


        
    }
}
