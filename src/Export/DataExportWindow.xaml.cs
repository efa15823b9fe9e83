/*
 * Writes the QSOs already prepared in DataExport to a file the user can edit, as Excel or XML. The
 * format comes from DataExport's flags, which are set before this window opens. The outcome is
 * shown in the status bar and written to the log.
 */
using System;
using System.IO;
using System.Windows;

namespace ValmeZo.Export
{
    /// <summary>
    /// Interaction logic for DataExportWindow.xaml
    /// </summary>
    public partial class DataExportWindow : Window
    {
        public DataExportWindow()
        {
            InitializeComponent();
            // Any state other than Excel gets the .xml extension, so the default name never
            // carries .xlsx unless isExcelexport is set.
            string fileExtension = DataExport.isExcelexport ? ".xlsx" : ".xml";
            TxtExportFile.Text = Path.Combine(StaticData.standardExportPathFromConfigFile, StaticData.ExportFile + fileExtension);
        }

        private void BtnExport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Excel is checked first, so when both flags are set only the Excel file is
                // written.
                if (DataExport.isExcelexport)
                {
                    DataExport.GenerateExcelList(TxtExportFile.Text);
                }
                else if (DataExport.isXMLexport)
                {
                    DataExport.WriteXmlFile(TxtExportFile.Text);
                }
                // An exception skips this line, so the prepared list is kept for another try.
                DataExport.ClearXmlList();
                StbExportStatus.Content = "Exported to " + TxtExportFile.Text;
                Log.Write(Log.Level.Application, "Data exported to " + TxtExportFile.Text + " by " + StaticData.UserName);
            }
            catch (Exception ex)
            {
                // Errors are caught and shown here rather than rethrown, so the window stays open.
                StbExportStatus.Content = "Export failed: " + ex.Message;
                Log.Write(Log.Level.Error, "Data export to " + TxtExportFile.Text + " failed: " + ex.Message, ex.ToString());
            }
        }
    }
}
