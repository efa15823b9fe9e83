/*
 * Turns the string IDs in SelectedForExport into integers in exportList and writes the matching
 * QSO records to an indented XML file, or hands Excel export to ExcelExportHandler. The state
 * lives in static lists, so the expected order is ClearXmlList, then GenerateXmlList, then
 * WriteXmlFile; GenerateXmlList only appends, so skipping the clear repeats the IDs of the
 * previous run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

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
                // Entries that are not whole numbers, e.g. "12a", are reported in an error box and
                // left out, and the loop goes on with the next item.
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
        /// <summary>
        /// Writes the QSOs of QSO.QSOCol whose IDs exportList holds to an XML file
        /// </summary>
        internal static void WriteXmlFile(string filePath)
        {
            using (XmlWriter writer = XmlWriter.Create(filePath, new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartElement("QSOs");
                foreach (int id in exportList)
                {
                    // IDs with no entry in QSO.QSOCol are skipped without notice.
                    if (QSO.QSOCol.TryGetValue(id, out QSO qso))
                    {
                        writer.WriteStartElement("QSO");
                        // Each public property of QSO becomes one child element named after the
                        // property. Convert.ToString with the invariant culture keeps numbers and
                        // dates independent of the machine locale and gives an empty string for
                        // null.
                        foreach (PropertyInfo property in typeof(QSO).GetProperties())
                        {
                            writer.WriteElementString(property.Name, Convert.ToString(property.GetValue(qso), CultureInfo.InvariantCulture));
                        }
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
            }
        }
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
