using System;
using System.IO;
using System.Windows;
using System.Windows.Forms;

namespace ValmeZo.Settings
{
    internal static class FileSelector
    {
        /// <summary>
        /// FileSelector Method to select a single file via open window and get the path
        /// </summary>
        /// <returns>
        /// Returns the filepath and name; if process intrrrupted it returns an empty string
        /// </returns>
        internal static string GetFile()
        {
            string _result = String.Empty;
            try
            {
                OpenFileDialog fileDialog = new OpenFileDialog
                {
                    Multiselect = false,
                    InitialDirectory = Path.GetDirectoryName(Directory.GetCurrentDirectory()),
                    Filter = "All files (*.*)|*.*",
                    Title = "Please select a file"
                };

                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    _result = fileDialog.FileName.ToString();
                }

                return _result;
            }
            catch (Exception ex)
            {
                Log.Write(Log.Level.Error, "Error in FileSelector.cs", ex.Message, ex.ToString());
                System.Windows.MessageBox.Show(ex.Message, "Error");
                return _result;
            }
        }
    }
}
