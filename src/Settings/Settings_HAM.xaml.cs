/*
 * Gives a settings window for editing the bands and modes held in the in-memory collections of
 * BandHandler and ModeHandler, and for storing HamQTH login data. Picking an entry in a combo box
 * copies its values into the text boxes and check boxes. The check box handlers write flags
 * straight back into the shared collections. The save buttons rebuild an SQL SET fragment from the
 * form and send it to DB.DataUpdate for the selected row's ID. The band and mode paths share the
 * same update fields, so each save handler must run its own prepare step just before calling the
 * database.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValmeZo.Settings
{
    /// <summary>
    /// Interaction logic for Settings_HAM.xaml
    /// </summary>
    public partial class Settings_HAM : Window
    {
        #region Class internal definitions
        /// <summary>
        /// Filled by PrepareToSaveBandChanges or PrepareToSaveModeChanges and read right after by
        /// the matching save handler; shared by the band and mode paths, so they only hold values
        /// from the most recent prepare call.
        /// </summary>
        private long dbUpdateID;
        private string dbUpdateString = String.Empty;
        private string logShortText = String.Empty;

        #endregion
        public Settings_HAM()
        {


            InitializeComponent();
        }

        /// <summary>
        /// Doubles backslashes and single quotes so the text can sit inside a quoted SQL literal,
        /// e.g. O'Neil becomes O''Neil; null is returned as null, which string concatenation then
        /// adds as nothing.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// The band list is loaded from the database here, while modes are read from whatever
        /// ModeHandler.FullModeCol already holds. The combo boxes must be filled before the preset
        /// selection runs, because that selection searches their items.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            BandHandler.LoadFromDB();
            foreach (var band in BandHandler.FullBandCol)
            {
                CmbSetBand.Items.Add(band.Value.BandName.ToString());
            }
            foreach (var mode in ModeHandler.FullModeCol)
            {
                CmbSetMode.Items.Add(mode.Value.ModeName.ToString());
            }
            // Preselect Band and change Band and Mode according to preselect
            SelectPresetBand();
            SelectPresetMode();
            FillHamQTHcredentials();
        }

        /// <summary>
        /// Empties the shared band collection when the window closes; the next Window_Loaded fills
        /// it again through LoadFromDB.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            BandHandler.FullBandCol.Clear();
        }
        /// <summary>
        /// Matching is by prefix: the combo text only has to start with a BandName. If several band
        /// names match, each of them is copied into the form and the last one in collection order
        /// wins. Setting IsChecked here raises the Checked and Unchecked handlers, but those only
        /// change a flag that differs, so showing a band does not alter it. SelectedItem must be
        /// set when this runs.
        /// </summary>
        private void CmbSetBand_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (var band in BandHandler.FullBandCol)
            {
                if (CmbSetBand.SelectedItem.ToString().StartsWith(band.Value.BandName))
                {
                    if (band.Value.BandisPreselected)
                    {
                        CbxBandIsPreselected.IsChecked = true;
                    }
                    else
                    {
                        CbxBandIsPreselected.IsChecked = false;
                    }
                    if (band.Value.BandisActive)
                    {
                        CbxBandIsActive.IsChecked = true;
                    }
                    else
                    {
                        CbxBandIsActive.IsChecked = false;
                    }
                    TxtSetBandName.Text = band.Value.BandName.ToString();
                    // With "#####0.000#" the frequency shows three or four decimals in the current
                    // culture, e.g. 14.35 is shown as "14.350".
                    TxtSetBandStartFreq.Text = band.Value.BandStartFreq.ToString("#####0.000#");
                    TxtSetBandEndFreq.Text = band.Value.BandEndFreq.ToString("#####0.000#");
                }
            }
        }
        /// <summary>
        /// Marks the band in memory as active only if it is not already, so a check that comes from
        /// loading a band into the form changes nothing.
        /// </summary>
        private void CbxBandIsActive_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var band in BandHandler.FullBandCol)
            {
                if (CmbSetBand.SelectedItem.ToString().StartsWith(band.Value.BandName) && !band.Value.BandisActive)
                {
                    band.Value.BandisActive = true;
                }
            }
        }
        private void CbxBandIsPreselected_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var band in BandHandler.FullBandCol)
            {
                if (CmbSetBand.SelectedItem.ToString().StartsWith(band.Value.BandName) && !band.Value.BandisPreselected)
                {
                    band.Value.BandisPreselected = true;
                }
            }
        }
        /// <summary>
        /// Builds a new Band from the form rather than editing the stored one; only its ID is taken
        /// from the collection, from the last band whose name is a prefix of the combo text. If no
        /// band matches, dbUpdateID stays 0.
        /// </summary>
        private void PrepareToSaveBandChanges()
        {
            dbUpdateID = 0;
            dbUpdateString = string.Empty;
            Band band = new Band();

            foreach (var item in BandHandler.FullBandCol)
            {
                if (CmbSetBand.SelectedItem.ToString().StartsWith(item.Value.BandName))
                {
                    band.BandID = item.Value.BandID;
                }
            }
            dbUpdateID = band.BandID;
            band.BandName = TxtSetBandName.Text;
            // A frequency that the current culture cannot parse is skipped, so the new Band keeps
            // its own initial value for that field.
            if (double.TryParse(TxtSetBandStartFreq.Text, out var _bandStartFreq))
            {
                band.BandStartFreq = _bandStartFreq;
            }
            if (double.TryParse(TxtSetBandEndFreq.Text, out var _bandEndFreq))
            {
                band.BandEndFreq = _bandEndFreq;
            }
            band.BandModified = DateTime.Now;
            band.BandModifiedBy = StaticData.UserName;
            if (CbxBandIsActive.IsChecked == true)
            {
                band.BandisActive = true;
            }
            else band.BandisActive = false;
            if (CbxBandIsPreselected.IsChecked == true)
            {
                band.BandisPreselected = true;
            }
            else band.BandisPreselected = false;

            // DB Update String
            dbUpdateString =
                "BandStartFreq = " + band.BandStartFreq.ToString("####0.0####", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) +
                ", BandEndFreq = " + band.BandEndFreq.ToString("####0.0####", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) +
                ", BandModified = '" + band.BandModified.ToString("yyyy-MM-dd HH:mm:ss") +
                "', BandModifiedBy = '" + EscapeSqlValue(band.BandModifiedBy) +
                "', BandIsActive = " + band.BandisActive.ToString() +
                ", BandisPreselected = " + band.BandisPreselected.ToString();
        }

        /// <summary>
        /// The prepare step must come first, because DataUpdate reads dbUpdateString and
        /// dbUpdateID. The connection is closed on both the success and the error path.
        /// bandSettingsChanged is set only after a successful update.
        /// </summary>
        private void BtnSaveBandSettings_Click(object sender, RoutedEventArgs e)
        {

            PrepareToSaveBandChanges();
            try
            {
                DB.DataUpdate("Bands", dbUpdateString, "ID = " + dbUpdateID.ToString());
                DB.CloseCon();
                logShortText = "Band DB ID " + dbUpdateID.ToString() + "(" + TxtSetBandName.Text + ") changed by " + StaticData.UserName + ".";
                Log.Write(Log.Level.Log, logShortText);
                StaticData.bandSettingsChanged = true;
            }
            catch (System.Exception ex)
            {
                DB.CloseCon();
                Log.Write(Log.Level.Error, ex.Message, ex.ToString());
                MessageBox.Show("Error after editing Band!\n" + MethodBase.GetCurrentMethod() + ": " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Keeps at most one band preselected. The Click event comes after the toggle, so the
        /// Checked handler has already flagged the current band. If any other band is still
        /// flagged, the box is unchecked again, and the Unchecked handler then clears the current
        /// band's flag. The message appears once for each other flagged band.
        /// </summary>
        private void CbxBandIsPreselected_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in BandHandler.FullBandCol)
            {
                if (!CmbSetBand.SelectedItem.ToString().StartsWith(item.Value.BandName) && item.Value.BandisPreselected)
                {
                    MessageBox.Show(item.Value.BandName + " is already marked for preselection.\n" +
                        "You can select only one band as preselected.", "Not possible.", MessageBoxButton.OK, MessageBoxImage.Information);
                    CbxBandIsPreselected.IsChecked = false;

                }
            }
        }

        /// <summary>
        /// Clears the preselect flag in memory. This also runs when CbxBandIsPreselected_Click
        /// resets the box.
        /// </summary>
        private void CbxBandIsPreselected_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var item in BandHandler.FullBandCol)
            {
                if (CmbSetBand.SelectedItem.ToString().StartsWith(item.Value.BandName) && item.Value.BandisPreselected)
                {
                    item.Value.BandisPreselected = false;
                }
            }
        }

        private void CbxBandIsActive_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var band in BandHandler.FullBandCol)
            {
                if (CmbSetBand.SelectedItem.ToString().StartsWith(band.Value.BandName) && band.Value.BandisActive)
                {
                    band.Value.BandisActive = false;
                }
            }
        }

        /// <summary>
        /// Same sequence as the band save, but it targets the Modes table and sets
        /// modeSettingsChanged.
        /// </summary>
        private void BtnSaveModeSettings_Click(object sender, RoutedEventArgs e)
        {
            PrepareToSaveModeChanges();
            try
            {
                DB.DataUpdate("Modes", dbUpdateString, "ID = " + dbUpdateID.ToString());
                DB.CloseCon();
                logShortText = "Mode DB ID " + dbUpdateID.ToString() + "(" + TxtSetModeName.Text + ") changed by " + StaticData.UserName + ".";
                Log.Write(Log.Level.Log, logShortText);
                StaticData.modeSettingsChanged = true;
            }
            catch (System.Exception ex)
            {
                DB.CloseCon();
                Log.Write(Log.Level.Error, ex.Message, ex.ToString());
                MessageBox.Show("Error after editing Mode!\n" + MethodBase.GetCurrentMethod() + ": " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Uses the same prefix matching as the band combo, with the last match winning. Only the
        /// mode name and the two flags are shown; no other mode fields are copied.
        /// </summary>
        private void CmbSetMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (var mode in ModeHandler.FullModeCol)
            {
                if (CmbSetMode.SelectedItem.ToString().StartsWith(mode.Value.ModeName))
                {
                    if (mode.Value.ModeIsPreSelected)
                    {
                        CbxModeIsPreselected.IsChecked = true;
                    }
                    else
                    {
                        CbxModeIsPreselected.IsChecked = false;
                    }
                    if (mode.Value.ModeIsActive)
                    {
                        CbxModeIsActive.IsChecked = true;
                    }
                    else
                    {
                        CbxModeIsActive.IsChecked = false;
                    }
                    TxtSetModeName.Text = mode.Value.ModeName.ToString();
                }
            }
        }

        private void CbxModeIsActive_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var mode in ModeHandler.FullModeCol)
            {
                if (CmbSetMode.SelectedItem.ToString().StartsWith(mode.Value.ModeName) && !mode.Value.ModeIsActive)
                {
                    mode.Value.ModeIsActive = true;
                }
            }
        }
        /// <summary>
        /// Does the same as CbxModeIsActive_Checked. Because the flag is set only when it is false,
        /// running both on one click sets it once.
        /// </summary>
        private void CbxModeIsActive_Click(object sender, RoutedEventArgs e)
        {
            foreach (var mode in ModeHandler.FullModeCol)
            {
                if (CmbSetMode.SelectedItem.ToString().StartsWith(mode.Value.ModeName) && !mode.Value.ModeIsActive)
                {
                    mode.Value.ModeIsActive = true;
                }
            }
        }
        private void CbxModeIsActive_Unchecked(object sender, RoutedEventArgs e)
        { }

        private void CbxModeIsPreselected_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var mode in ModeHandler.FullModeCol)
            {
                if (CmbSetMode.SelectedItem.ToString().StartsWith(mode.Value.ModeName) && !mode.Value.ModeIsPreSelected)
                {
                    mode.Value.ModeIsPreSelected = true;
                }
            }
        }

        private void CbxModeIsPreselected_Click(object sender, RoutedEventArgs e)
        {

        }

        private void CbxModeIsPreselected_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Takes the ModeID of the last mode whose name is a prefix of the combo text. If none
        /// matches, 0 is used. The name and both flags come from the form, not from the collection.
        /// </summary>
        private void PrepareToSaveModeChanges()
        {
            dbUpdateID = 0;
            dbUpdateString = string.Empty;
            Mode mode = new Mode();

            foreach (var item in ModeHandler.FullModeCol)
            {
                if (CmbSetMode.SelectedItem.ToString().StartsWith(item.Value.ModeName))
                {
                    mode.ModeID = item.Value.ModeID;
                }
            }
            dbUpdateID = mode.ModeID;
            mode.ModeName = TxtSetModeName.Text;
            if (CbxModeIsActive.IsChecked == true)
            {
                mode.ModeIsActive = true;
            }
            else mode.ModeIsActive = false;
            if (CbxModeIsPreselected.IsChecked == true)
            {
                mode.ModeIsPreSelected = true;
            }
            else mode.ModeIsPreSelected = false;

            // DB Update String
            dbUpdateString =
                "Mode = '" + EscapeSqlValue(mode.ModeName) +
                "',ModeIsActive = " + mode.ModeIsActive.ToString() +
                ", ModeIsPreselected = " + mode.ModeIsPreSelected.ToString();
        }

        /// <summary>
        /// Searches BandHandler.BandCol, not FullBandCol, for preselected bands and selects the
        /// first combo item whose text starts with each such band's name. A later preselected band
        /// overrides an earlier one. Setting SelectedIndex raises CmbSetBand_SelectionChanged,
        /// which fills the band fields.
        /// </summary>
        private void SelectPresetBand()
        {
            foreach (var item in BandHandler.BandCol)
            {
                // The try is inside the loop, so an error for one band is shown and logged with
                // the reference code, and the search then moves on to the next band.
                try
                {
                    for (int o = 0; o < CmbSetBand.Items.Count; o++)
                    {
                        if (CmbSetBand.Items.GetItemAt(o).ToString().StartsWith(item.Value.BandName))
                        {
                            if (item.Value.BandisPreselected)
                            {
                                CmbSetBand.SelectedIndex = o;
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    string errorReference = "#HAMSet001";
                    string shortNote = MethodBase.GetCurrentMethod() + " (" + errorReference + "): " + ex.Message.ToString();
                    string longNote = MethodBase.GetCurrentMethod() + " (" + errorReference + "): " + ex.ToString();
                    MessageBox.Show(StaticData.errorMessagePleaseContactSupport + errorReference, "Error" + errorReference, MessageBoxButton.OK, MessageBoxImage.Error);
                    Log.Write(Log.Level.Error, shortNote, longNote);
                }
            }
        }
        /// <summary>
        /// Works like SelectPresetBand for ModeCol and CmbSetMode, with its own error reference.
        /// </summary>
        private void SelectPresetMode()
        {
            foreach (var item in ModeHandler.ModeCol)
            {
                try
                {
                    for (int o = 0; o < CmbSetMode.Items.Count; o++)
                    {
                        if (CmbSetMode.Items.GetItemAt(o).ToString().StartsWith(item.Value.ModeName))
                        {
                            if (item.Value.ModeIsPreSelected)
                            {
                                CmbSetMode.SelectedIndex = o;
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    string errorReference = "#QSO003";
                    string shortNote = MethodBase.GetCurrentMethod() + " (" + errorReference + "): " + ex.Message.ToString();
                    string longNote = MethodBase.GetCurrentMethod() + " (" + errorReference + "): " + ex.ToString();
                    MessageBox.Show(StaticData.errorMessagePleaseContactSupport + errorReference, "Error" + errorReference, MessageBoxButton.OK, MessageBoxImage.Error);
                    Log.Write(Log.Level.Error, shortNote, longNote);
                }
            }
        }
        /// <summary>
        /// The typed credentials are copied to StaticData before the insert is tried, so they stay
        /// in StaticData even if the database write fails.
        /// </summary>
        private void BtnSaveHamQTHCredentials_Click(object sender, RoutedEventArgs e)
        {
            string columns = string.Empty;
            string values = string.Empty;

            StaticData.hamQTHuser = TxtHamQTHUserName.Text;
            StaticData.hamQTHpw = PwbHamQTHPassword.Password.ToString();

            // The shared insert collection is cleared so that only the two credential pairs are
            // turned into columns and values.
            DB.DataInsertStrings.Clear();
            DB.DataInsertStrings.Add("HamQTHuserName", TxtHamQTHUserName.Text);
            DB.DataInsertStrings.Add("HamQTHuserPW", PwbHamQTHPassword.Password.ToString());
            // Joins keys into a column list and escaped, quoted values into a value list, e.g.
            // "HamQTHuserName, HamQTHuserPW" and "'name', 'secret'", in the collection's
            // enumeration order.
            foreach (KeyValuePair<string, string> pair in DB.DataInsertStrings)
            {
                if (String.IsNullOrEmpty(columns))
                {
                    columns = pair.Key;
                    values = "'" + EscapeSqlValue(pair.Value) + "'";
                }
                else
                {
                    columns += ", " + pair.Key;
                    values += ", '" + EscapeSqlValue(pair.Value) + "'";
                }
            }
            string logtext = "HamQTH credentials for " + TxtHamQTHUserName.Text;
            bool gotError = false;
            try
            {
                DB.DataInsert("MyCallSign", columns, values);
                // Failure is detected two ways: from MainWindow.gotError after DataInsert returns,
                // and from any exception that is thrown. The result is shown in the status bar
                // instead of a message box.
                gotError = MainWindow.gotError;
            }
            catch (Exception)
            {
                gotError = true;
            }
            if (!gotError)
            {                
                Log.Write(Log.Level.Log, "New HamQTH credentials saved. " + logtext);
                StbBandSettings.Content = "HamQTH credentials saved successfully :) ";
            }
            else
            {
                Log.Write(Log.Level.Error, "Failed during saving new credentials for HamQTH." + logtext);
                StbBandSettings.Content = "Failed saving HamQTH credentials :(";
            }
        }

        /// <summary>
        /// Fills the login fields from StaticData only when hamQTHdoesWork is set; otherwise they
        /// keep their XAML defaults.
        /// </summary>
        private void FillHamQTHcredentials()
        {
            if (StaticData.hamQTHdoesWork)
            {
                TxtHamQTHUserName.Text = StaticData.hamQTHuser;
                PwbHamQTHPassword.Password = StaticData.hamQTHpw;
            }
        }
    }
}
