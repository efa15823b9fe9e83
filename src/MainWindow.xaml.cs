/*
 * Runs the main logbook window of an amateur radio logging application. The constructor connects
 * to the database, and loading the window fills the band, mode and country lists and the QSO grid.
 * From there the user can enter, browse, edit, delete, search, export and import contacts. Entry
 * boxes are normalised when they lose focus (date, times, callsign, locator, names), and those
 * handlers leave state such as gotDateTimeError and skipCheck that the save and focus handlers
 * read later. New and edited QSOs are built into SQL text by hand, with EscapeSql doubling quotes,
 * and passed to DB for insert or update; afterwards LoadQSOList and BtnRefreshList_Click reload
 * the selector and the grid from the database. Selecting a QSO shows it read-only, Edit unlocks
 * the fields and sets isEdited, and Apply or Clear returns the form to viewing or to new entry,
 * while ADIF import parses each record's tags into a QSO and saves it through the same DB insert
 * dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ADIFLib;
using MessageBox = System.Windows.MessageBox;
using ValmeZo;
using ValmeZo.GetExternalData;

namespace ValmeZo
{
    public partial class MainWindow : Window
    {
        List<long> ArtNr = new List<long>();
        List<long> BookingArtNr = new List<long>();
        
        /// <summary>
        /// Maps each QSO key from QSO.QSOCol to its QSOCount position number. LoadQSOList rebuilds
        /// it on every call and adds each key only once.
        /// </summary>
        Dictionary<long, int> QSO_ID_List = new Dictionary<long, int>();
      
        //Variablen
        string qso_Call = string.Empty;
        /// <summary>
        /// Row limit passed to DB.FillGrid for the QSO list. It is 500 by default and falls back to
        /// 500 whenever the max-results box holds empty, zero, negative or non-numeric text.
        /// </summary>
        int maxResults = 500;
        /// <summary>
        /// Row limit for the log viewer grid, maintained by TxtLogMaxResults_TextChanged under the
        /// same rules as maxResults.
        /// </summary>
        int logResults = 500;
        /// <summary>
        /// Index of the QSO selector entry to restore after LoadQSOList refills the selector. The
        /// value -99 means no entry has been remembered yet, so the selection is left unset.
        /// </summary>
        int lastSelectedIndex = -99;
        /// <summary>
        /// Running count of QSOs saved during an ADIF import. It is shown in the status bar and set
        /// back to 0 before and after each import.
        /// </summary>
        int importedADIFCounter = 1;
        /// <summary>
        /// Set by the restart menu item so that the Closing handler skips the quit confirmation
        /// during a restart.
        /// </summary>
        internal static bool isRestart;
        /// <summary>
        /// True while a QSO is unlocked for editing. It gates BtnApplyChanges_Click and decides
        /// which QSO-tab shortcuts are active.
        /// </summary>
        internal static bool isEdited;
        /// <summary>
        /// Database ID of the QSO chosen from the grid. It is held as text because it is read from
        /// a grid cell, and LoadQSOList compares it with each key's ToString.
        /// </summary>
        string selectedQSO = string.Empty;
        /// <summary>
        /// Maps a database column name to its display header. BtnSearch_Click reads it in reverse
        /// to turn the header chosen in the search combo back into a column name.
        /// </summary>
        private Dictionary<string, string> ListHeaders;
        string logShortText = string.Empty;
        /// <summary>
        /// WHERE condition for the log viewer. It is built from the level filter and, for users
        /// without the Admin role, narrowed to rows of the current user.
        /// </summary>
        string logCondX = string.Empty;
        private bool triggeredByContextMenu = false;
        /// <summary>
        /// Set by the start and end time lost-focus handlers when an hour is above 23 or a minute
        /// or second is above 59. BtnAddQSO_Click refuses to save while this flag is true.
        /// </summary>
        private bool gotDateTimeError = false;
        /// <summary>
        /// Set when the user declines the locator autocorrection. While it is true, entering the
        /// State box sends focus back to the locator box, and no further correction prompt appears.
        /// </summary>
        private bool skipCheck = false;
        private bool autoBandSet = false;
        /// <summary>
        /// Result of the latest CheckLocator run; true when the locator has an invalid length or an
        /// invalid character class.
        /// </summary>
        private bool containsError = false;
        /// <summary>
        /// Database ID of the QSO shown in the QSO tab. The selection handler takes it from QSOCol,
        /// and BtnDeleteQSO_Click uses it as the delete target.
        /// </summary>
        long selectedQSOidInQSOWindow = 0;

        /// <summary>
        /// Reset to false before database inserts and read afterwards to decide whether a success
        /// log line is written. The edit path also sets it from its own input checks before running
        /// the update.
        /// </summary>
        public static bool gotError;

        /// <summary>
        /// Parsed ADIF file of the running import; its TheQSOs list is walked record by record.
        /// </summary>
        ADIF adifImport;
        int importedNumberOfADIFqsos = 0;
        #region Constructor
        /// <summary>
        /// Connects to the database, applies role-based menu access, and writes version and user
        /// information into the title and the status bar before the window is shown.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            Login.ApplicationStart = false;

            //DB aufbauen
            DB.Connect();

            // Settings menu access depends on StaticData.UserRole, which has to be set before the
            // window is built.
            CheckUserRole();

            Log.Write(Log.Level.Application, "Application started " + DateTime.Now.ToString() + " by " + StaticData.UserName);

            //Version in Titelzeile.
            this.Title = " \\\\/\\//Log" + "     Version " + StaticData.programVersion;

            //Version and DB in StatusBar.
            StbDateTime.Content = DateTime.Now.ToLongDateString();
            // When no login user name is set, the status bar falls back to the operating-system
            // user name.
            if (StaticData.UserName == null || string.IsNullOrEmpty(StaticData.UserName))
            {
                StbUser.Content = "\tUSER: " + StaticData.systemUserName;
            }
            else
            {
                StbUser.Content = "\tUser: " + StaticData.UserName;
            }
            // For an Access database the status bar shows the file name; for MySQL it shows server
            // and database name. Any other DBType leaves the version label as it is.
            if (StaticData.DBType == "MSAccess")
            {
                StbVersion.Content = "\tV" + StaticData.programVersion + "     DB v" + StaticData.ActualDBversion + "  [" + StaticData.accdbName + "]";
            }
            if (StaticData.DBType == "MySQL")
            {
                StbVersion.Content = "\tV" + StaticData.programVersion + "     DB v" + StaticData.ActualDBversion + "    SERVER: " + StaticData.mySQLdbServer + "    DATABASE: " + StaticData.mySQLdbName;
            }

            // The max-results box starts at the same 500 as maxResults.
            TxtMaxResults.Text = "500";
            // Bindings in the window's markup resolve against DB.newQSO.
            this.DataContext = DB.newQSO;

            TabControl1.Visibility = Visibility.Visible;
            TabLog.Visibility = Visibility.Hidden;

            // Every tab except the log viewer starts visible. The log tab only appears through the
            // Log Viewer menu item.
            foreach (var item in TabControl1.Items.Cast<TabItem>().Where(x => x.Name != "TabLog"))
            {
                item.Visibility = Visibility.Visible;
            }

        }
        #endregion

        #region MainWindow
        /// <summary>
        /// Runs once the window has loaded. It starts the clock, records the start in the System
        /// table, fills the QSO grid and the band, mode and country lists, and presets the entry
        /// fields. If HamQTH credentials are stored but no session exists yet, it also requests a
        /// session.
        /// </summary>
        private async void MainWindow1_Loaded(object sender, RoutedEventArgs e)
        {
            //Uhr in der Statusleiste
            DispatcherTimer ClockTimer = new DispatcherTimer(
            TimeSpan.FromSeconds(1),
            System.Windows.Threading.DispatcherPriority.Normal,
            delegate
            {
                //Anzeige Datum/Uhrzeit UTC and local Statusleiste
                StbDateTime.Content = DateTime.UtcNow.ToString("dd.MM.yyyy HH:mm:ss UTC") + DateTime.Now.ToString(" (HH:mm:ss LOCAL)");

            }, this.Dispatcher);
            // The timer ticks once a second on this window's dispatcher, so the status-bar text is
            // updated on the UI thread. The text shows the UTC date and time followed by the local
            // time in brackets.
            ClockTimer.Start();

            //Starteventssammler
            StaticData.startCount += 1;
            // The incremented start counter is written to row ID 1 of the System table.
            DB.DataUpdate("System", "StartCount = " + StaticData.startCount, "ID = 1");

            //hamQTH Status initialisieren
            StaticData.hamQTHdoesWork = BtnHamQTH.IsEnabled = true;

            //Infos listen
            ListAllQSOs(sender, e);

            //Länder & Bänder Kombobox
            LoadBands();
            // Bands, modes and countries are loaded into their combo boxes here. SelectPresetBand,
            // SelectPresetMode and FindBandByFrequency search these combo items.
            LoadModes();
            LoadDXCC();

            //Eingabe vorbereiten
            TxtQSODate.Text = DateTime.Now.ToShortDateString();
            // Both RST boxes default to 59 for a new entry.
            TxtRSTreceived.Text = "59";
            TxtRSTsent.Text = "59";

            //Update-Tool ausführen
            CheckNewVersionAvailable.FromWWW();

            // Loads the stored HamQTH user and password into StaticData before the session check
            // below reads them.
            DB.GetHamQTHCredentialsFromDB();

            // A session is requested only when none is held yet and both the user name and the
            // password are present.
            if (string.IsNullOrEmpty(StaticData.hamQTHsessionID))
            {
                if (!string.IsNullOrEmpty(StaticData.hamQTHuser) && !string.IsNullOrEmpty(StaticData.hamQTHpw))
                {
                    HamQTH.GetSessionID(StaticData.hamQTHuser, StaticData.hamQTHpw);
                }
            }
        }
        #endregion
        #region LoadBands
        /// <summary>
        /// Refreshes BandHandler.BandCol from the database and rebuilds the band combo from it, one
        /// entry per band name in collection order. Clearing the items also drops any earlier
        /// selection.
        /// </summary>
        private void LoadBands()
        {
            BandHandler.LoadFromDB();
            CmbBand.Items.Clear();
            foreach (KeyValuePair<long, Band> item in BandHandler.BandCol)
            {
                CmbBand.Items.Add(item.Value.BandName.ToString());
            }
        }
        /// <summary>
        /// Refreshes ModeHandler.ModeCol and rebuilds the mode combo from it in the same way as
        /// LoadBands.
        /// </summary>
        private void LoadModes()
        {
            ModeHandler.LoadFromDB();
            CmbMode.Items.Clear();
            foreach (KeyValuePair<long, Mode> item in ModeHandler.ModeCol)
            {
                CmbMode.Items.Add(item.Value.ModeName);
            }
        }
        /// <summary>
        /// Country entries read 'prefix - entity' and are sorted by prefix. HamQTH lookups later
        /// select an entry by checking whether this text contains the returned country name.
        /// </summary>
        private void LoadDXCC()
        {
            DXCCHandler.LoadFromDB();
            CmbCountry.Items.Clear();

            foreach (KeyValuePair<long, DXCC> item in DXCCHandler.DXCCCol.OrderBy(x => x.Value.DXCC_Prefix))
            {
                CmbCountry.Items.Add(item.Value.DXCC_Prefix.ToString() + " - " + item.Value.DXCC_Entity.ToString());
            }

        }
        /// <summary>
        /// Selects the combo entry of each band flagged BandisPreselected, matching by text prefix.
        /// If several bands are flagged, the last one found in BandCol order wins. An exception is
        /// reported under reference #QSO002 and logged, and the loop then continues with the next
        /// band.
        /// </summary>
        private void SelectPresetBand()
        {
            foreach (KeyValuePair<long, Band> item in BandHandler.BandCol)
            {
                try
                {
                    for (int i = 0; i < CmbBand.Items.Count; i++)
                    {
                        if (CmbBand.Items.GetItemAt(i).ToString().StartsWith(item.Value.BandName))
                        {
                            if (item.Value.BandisPreselected == true)
                            {
                                CmbBand.SelectedIndex = i;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    string refNo = "#QSO002";
                    string str = MethodBase.GetCurrentMethod()?.ToString() + " (" + refNo + "): " + ex.Message.ToString();
                    string longStr = MethodBase.GetCurrentMethod()?.ToString() + " (" + refNo + "): " + ex.ToString();
                    MessageBox.Show(StaticData.errorMessagePleaseContactSupport + refNo, "Error" + refNo, MessageBoxButton.OK, MessageBoxImage.Error);
                    Log.Write(Log.Level.Error, str, longStr);
                }
            }
        }
        /// <summary>
        /// Works like SelectPresetBand, but for modes flagged ModeIsPreSelected; errors carry
        /// reference #QSO003.
        /// </summary>
        private void SelectPresetMode()
        {
            foreach (KeyValuePair<long, Mode> item in ModeHandler.ModeCol)
            {
                try
                {
                    for (int i = 0; i < CmbMode.Items.Count; i++)
                    {
                        if (CmbMode.Items.GetItemAt(i).ToString().StartsWith(item.Value.ModeName))
                        {
                            if (item.Value.ModeIsPreSelected == true)
                            {
                                CmbMode.SelectedIndex = i;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    string refNo = "#QSO003";
                    string str = MethodBase.GetCurrentMethod()?.ToString() + " (" + refNo + "): " + ex.Message.ToString();
                    string longStr = MethodBase.GetCurrentMethod()?.ToString() + " (" + refNo + "): " + ex.ToString();
                    MessageBox.Show(StaticData.errorMessagePleaseContactSupport + refNo, "Error" + refNo, MessageBoxButton.OK, MessageBoxImage.Error);
                    Log.Write(Log.Level.Error, str, longStr);
                }
            }
        }
        #endregion

        #region Menu
        private void MnuAbout_Click(object sender, RoutedEventArgs e)
        {
            About about = new About();
            about.ShowDialog();
        }
        /// <summary>
        /// Hands the help page address to Process.Start and logs it. An exception is shown in a
        /// message box instead of propagating.
        /// </summary>
        private void MnuHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("https://docs.example/software/help");
                Log.Write(Log.Level.Application, "Helpfile opened.", "URL: " + "https://docs.example/software/help");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message.ToString(), "Error", MessageBoxButton.OK);
            }
        }
        private void MnuChangeLog_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("https://docs.example/software/changelog");
                Log.Write(Log.Level.Application, "ChangeLog opened.", "URL: " + "https://docs.example/software/changelog");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message.ToString(), "Error", MessageBoxButton.OK);
            }
        }
        /// <summary>
        /// Closes the reader and the connection before RestartApp.Now. isRestart is set first so
        /// that the Closing handler, if raised, does not ask for confirmation.
        /// </summary>
        private void MnuRestartProgram_Click(object sender, RoutedEventArgs e)
        {
            Log.Write(Log.Level.Application, "Application restart triggered " + DateTime.Now + " by " + StaticData.UserName);
            DB.CloseReader();
            DB.CloseCon();
            isRestart = true;
            RestartApp.Now();
        }
        private void MnuCloseProgram_Click(object sender, RoutedEventArgs e)
        {
            // Close raises MainWindow1_Closing, which asks the user to confirm.
            Close();
        }

        #endregion

        #region Close_and_Restart...
        /// <summary>
        /// Asks for confirmation unless a restart is in progress; answering No cancels the close.
        /// When closing goes ahead, an Access database is copied by BackupACCDB, the shutdown is
        /// logged, the database handles are closed and the whole application shuts down, not only
        /// this window.
        /// </summary>
        private void MainWindow1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!isRestart)
            {
                if (System.Windows.Forms.MessageBox.Show("Do you really want to quit?", "Are you sure?", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }

            if (StaticData.DBType == "MSAccess")
            {
                BackupACCDB.CreateCopy();
            }

            Log.Write(Log.Level.Application, "Application shut down " + DateTime.Now.ToString() + " by " + StaticData.UserName);
            DB.CloseReader();
            DB.CloseCon();
            App.Current.Shutdown();
        }

        #endregion
        #region SQL helper
        /// <summary>
        /// Prepares a value for a single-quoted SQL literal by doubling each apostrophe, so it's
        /// becomes it''s. Null and empty input come back unchanged. Once the caller concatenates
        /// the result between quotes, either one becomes an empty literal ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            string escaped = value.Replace("'", "''");
            // MySQL treats a backslash inside string literals as an escape character by default,
            // so for MySQL only, backslashes are doubled as well: a\b becomes a\\b.
            if (StaticData.DBType == "MySQL")
            {
                escaped = escaped.Replace("\\", "\\\\");
            }
            return escaped;
        }
        #endregion
        #region list / search
        #region TabListQSOs
        /// <summary>
        /// Brings the QSO tab forward and rebuilds the QSO selector from a fresh database read. It
        /// runs when the list tab loads and also on Ctrl+L.
        /// </summary>
        private void TabListQSOs_Loaded(object sender, RoutedEventArgs e)
        {
            StbInfo2.Content = string.Empty;

            if (TabControl1.Visibility == Visibility.Hidden)
            {
                TabControl1.Visibility = Visibility.Visible;
            }
            TabQSO.Visibility = Visibility.Visible;
            TabQSO.Focus();
            StbInfo.Visibility = Visibility.Visible;
            //Dateien abholen
            DB.GenerateQSOshortList();
            // LoadQSOList reselects the remembered entry, which raises the selection handler and
            // fills the form read-only.
            LoadQSOList();
            // Apply stays disabled until Edit is pressed. Delete is enabled only while a QSO is
            // selected.
            BtnApplyChanges.IsEnabled = false;
            BtnDeleteQSO.IsEnabled = CmbSelectQSO.SelectedIndex != -1 ? true : false;
        }
        #endregion
        #region ListAllQSOs
        /// <summary>
        /// Reloads the grid with at most maxResults rows. It then renames, reorders and hides the
        /// generated columns by their database column names, records each searchable column's
        /// display header in ListHeaders, and offers that header in the search-field combo.
        /// </summary>
        private void ListAllQSOs(object sender, RoutedEventArgs e)
        {
            if (TabControl1.Visibility == Visibility.Hidden)
            {
                TabControl1.Visibility = Visibility.Visible;
            }

            TabListQSOs.Visibility = Visibility.Visible;
            // The search-field combo is cleared before the column loop below adds its entries, so
            // repeated calls do not duplicate them.
            TabListQSOs.Focus();
            //Suchen nach ...
            cmbSearchWhere.Items.Clear();

            //Datentabelle abholen.
            DB.dtTable.Clear();


            // Fills DB.dtTable with at most maxResults rows; the grid is bound to that table on
            // the next line.
            DB.FillGrid(maxResults);
            //Datensatzquelle zuweisen.
            GrdListGridView.SetBinding(DataGrid.ItemsSourceProperty, new Binding() { Source = DB.dtTable });

            // ListHeaders is recreated on each call and filled only by the loop below.
            ListHeaders = new Dictionary<string, string>();

            //Reihenfolge und Anzeigen setzen
            foreach (DataGridColumn dc in GrdListGridView.Columns.Cast<DataGridColumn>())
            {
                // Each column is recognised by its header before renaming, which at this point is
                // the table's column name. Columns that match no case keep their defaults.
                switch (dc.Header.ToString())
                {
                    #region ID
                    // The ID column is shown and recorded in ListHeaders, but it is not offered as
                    // a search field.
                    case "ID":
                        dc.DisplayIndex = 1;
                        dc.Header = "DB ID";
                        dc.Visibility = Visibility.Visible;
                        ListHeaders.Add("ID", dc.Header.ToString());
                        break;
                    #endregion
                    #region Created/Modified
                    // The created and modified audit columns are hidden and are not searchable.
                    case "QSOCreated":
                        dc.Header = "QSO Date";
                        dc.Visibility = Visibility.Hidden;
                        break;
                    case "QSOModified":
                        dc.Header = "QSO Modified";
                        dc.Visibility = Visibility.Hidden;
                        break;
                    case "QSOCreatedBy":
                        dc.Header = "QSO Created By";
                        dc.Visibility = Visibility.Hidden;
                        break;
                    case "QSOModifiedBy":

                        dc.Header = "QSO Modified By";
                        dc.Visibility = Visibility.Hidden;
                        break;
                    #endregion
                    #region Start
                    // Each of the remaining recognised columns gets a fixed display position, a
                    // readable header, a ListHeaders entry and a search-combo entry.
                    case "QSOStart":
                        dc.DisplayIndex = 2;
                        dc.Header = "Start";
                        ListHeaders.Add("QSOStart", dc.Header.ToString());
                        cmbSearchWhere.Items.Add(dc.Header.ToString());
                        break;
                    #endregion
                    #region End
                    case "QSOEnd":
                        dc.DisplayIndex = 19;
                        dc.Header = "QSO End";
                        ListHeaders.Add("QSOEnd", dc.Header.ToString());
                        cmbSearchWhere.Items.Add(dc.Header.ToString());
                        break;
                    #endregion
                    #region Call
                    case "QSOCall":
                        dc.DisplayIndex = 3;
                        dc.Header = "Call";
                        ListHeaders.Add("QSOCall", dc.Header.ToString());
                        cmbSearchWhere.Items.Add(dc.Header.ToString());
                        break;
                    #endregion
                    #region Name
                    case "QSOName":
                        dc.DisplayIndex = 4;
                        dc.Header = "Name";
                        ListHeaders.Add("QSOName", dc.Header.ToString());
                        cmbSearchWhere.Items.Add(dc.Header.ToString());
                        break;
                    #endregion
                    #region RST
                    case "QSO_RST_Sent":
                        dc.DisplayIndex = 9;
                        dc.Header = "RST sent";
                        ListHeaders.Add("QSO_RST_Sent", dc.Header.ToString());
                        cmbSearchWhere.Items.Add(dc.Header.ToString());
                        break;
                    case "QSO_RST_Received":
                        dc.DisplayIndex = 8;
                        dc.Header = "RST rcvd";
                        ListHeaders.Add("QSO_RST_Received", dc.Header.ToString());
                        cmbSearchWhere.Items.Add(dc.Header.ToString());
                        break;
                    #endregion
                    #region Locator
                    case "QSO_Locator":
                        dc.DisplayIndex = 10;
                        dc.Header = "Locator";
                        ListHeaders.Add("QSO_Locator", dc.Header.ToString());
                        cmbSearchWhere.Items.Add(dc.Header.ToString());
                        break;
                    #endregion
                    #region QTH
                    case "QSO_QTH":
                        dc.DisplayIndex = 11;
                        dc.Header = "QTH";
                        ListHeaders.Add("QSO_QTH", dc.Header.ToString());
                        cmbSearchWhere.Items.Add(dc.Header.ToString());
                        break;
                    #endregion
                    #region Country
                    case "QSOCountry":
                        dc.DisplayIndex = 12;
                        dc.Header = "Country";
                        ListHeaders.Add("QSOCountry", dc.Header.ToString());
                        cmbSearchWhere.Items.Add(dc.Header.ToString());
                        break;
                    #endregion
                    #region Frequenz/Band/Mode
                    case "QSOFrequency":
                        dc.DisplayIndex = 5;
                        dc.Header = "Frequency";
                        ListHeaders.Add("QSOFrequency", dc.Header.ToString());
                        cmbSearchWhere.Items.Add(dc.Header.ToString());
                        break;
                    case "QSOBand":
                        dc.DisplayIndex = 7;
                        dc.Header = "Band";
                        ListHeaders.Add("QSOBand", dc.Header.ToString());
                        cmbSearchWhere.Items.Add(dc.Header.ToString());
                        break;
                    case "QSOMode":
                        dc.DisplayIndex = 6;
                        dc.Header = "Mode";
                        ListHeaders.Add("QSOMode", dc.Header.ToString());
                        cmbSearchWhere.Items.Add(dc.Header.ToString());
                        break;
                    #endregion
                    #region QSO Details
                    case "QSOState":
                        dc.DisplayIndex = 13;
                        dc.Header = "State";
                        ListHeaders.Add("QSOState", dc.Header.ToString());
                        cmbSearchWhere.Items.Add(dc.Header.ToString());
                        break;
                    case "QSO_IsContact":
                        dc.DisplayIndex = 14;
                        dc.Header = "Is contact";
                        ListHeaders.Add("QSO_IsContact", dc.Header.ToString());
                        cmbSearchWhere.Items.Add(dc.Header.ToString());
                        break;
                    case "QSO_IsSWL":
                        dc.DisplayIndex = 15;
                        dc.Header = "Is SWL report";
                        ListHeaders.Add("QSO_IsSWL", dc.Header.ToString());
                        cmbSearchWhere.Items.Add(dc.Header.ToString());
                        break;
                    case "QSO_Comment":
                        dc.DisplayIndex = 16;
                        dc.Header = "Comment";
                        ListHeaders.Add("QSO_Comment", dc.Header.ToString());
                        cmbSearchWhere.Items.Add(dc.Header.ToString());
                        break;
                    case "QSO_QSLvia":
                        dc.DisplayIndex = 17;
                        dc.Header = "QSL via";
                        ListHeaders.Add("QSO_QSLvia", dc.Header.ToString());
                        cmbSearchWhere.Items.Add(dc.Header.ToString());
                        break;
                    case "QSO_QSLManager":
                        dc.DisplayIndex = 18;
                        dc.Header = "SQL Manager";
                        ListHeaders.Add("QSO_QSLManager", dc.Header.ToString());
                        cmbSearchWhere.Items.Add(dc.Header.ToString());
                        break;
                    case "QSO_DOK":
                        dc.DisplayIndex = 19;
                        dc.Header = "DARC DOK";
                        ListHeaders.Add("QSO_DOK", dc.Header.ToString());
                        cmbSearchWhere.Items.Add(dc.Header.ToString());
                        break;
                    case "QSO_Distr":
                        dc.DisplayIndex = 20;
                        dc.Header = "DARC District";
                        ListHeaders.Add("QSO_Distr", dc.Header.ToString());
                        cmbSearchWhere.Items.Add(dc.Header.ToString());
                        break;
                    case "QSO_CQ":
                        dc.DisplayIndex = 21;
                        dc.Header = "CQ";
                        ListHeaders.Add("QSO_CQ", dc.Header.ToString());
                        cmbSearchWhere.Items.Add(dc.Header.ToString());
                        break;
                    case "QSO_ITU":
                        dc.DisplayIndex = 22;
                        dc.Header = "ITU";
                        ListHeaders.Add("QSO_ITU", dc.Header.ToString());
                        cmbSearchWhere.Items.Add(dc.Header.ToString());
                        break;
                    case "QSO_IOTA":
                        dc.DisplayIndex = 23;
                        dc.Header = "IOTA";
                        ListHeaders.Add("QSO_IOTA", dc.Header.ToString());
                        cmbSearchWhere.Items.Add(dc.Header.ToString());
                        break;
                    case "QSO_SOTA":
                        dc.DisplayIndex = 24;
                        dc.Header = "SOTA";
                        ListHeaders.Add("QSO_SOTA", dc.Header.ToString());
                        cmbSearchWhere.Items.Add(dc.Header.ToString());
                        break;
                    #endregion
                }
            }

            // Call is the preselected search field.
            cmbSearchWhere.SelectedValue = "Call";
            // A max-results text that is non-positive or non-numeric is replaced by 500; '0' and
            // 'abc' both end up as 500.
            if (int.TryParse(TxtMaxResults.Text, out int result))
            {
                if (result > 0)
                {
                    maxResults = result;
                }
                else
                {
                    maxResults = 500;
                    TxtMaxResults.Text = maxResults.ToString();
                }

            }
            else
            {
                maxResults = 500;
                TxtMaxResults.Text = maxResults.ToString();
            }

            StbInfo.Content = "\t" + GrdListGridView.Items.Count.ToString() + " QSOs listed";
        }
        #endregion
        #region Button_Aktualisieren
        /// <summary>
        /// With no real search text, meaning empty or the gray placeholder 'search text', the grid
        /// is reloaded with the row limit. Otherwise the current search runs again, so a refresh
        /// keeps the active filter.
        /// </summary>
        private void BtnRefreshList_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(TxtSearchText.Text) || TxtSearchText.Text == "search text")
            {
                DB.dtTable.Clear();
                DB.FillGrid(maxResults);
            }
            else
            {
                BtnSearch_Click(sender, e);
            }

            // The count reflects the grid's items after the reload or search.
            StbInfo.Content = "\t" + GrdListGridView.Items.Count.ToString() + " QSOs listed";
        }
        #endregion
        #region CtxListRightClickMenu
        /// <summary>
        /// Collects the IDs of the selected grid rows for XML export and opens the export window.
        /// The text of the first column's cell is used as the database ID. If any error occurs, it
        /// is logged and shown, and the partly built export list is cleared.
        /// </summary>
        private void CtxListRightClickMenu_Click(object sender, RoutedEventArgs e)
        {
            // Exactly one export mode flag is set before the export window opens.
            Export.DataExport.isXMLexport = true;
            Export.DataExport.isExcelexport = false;

            // Earlier selections are discarded, so each export holds only the rows selected now.
            Export.DataExport.SelectedForExport.Clear();
            Export.DataExport.exportList.Clear();

            var dg = GrdListGridView;
            if (dg != null)
            {
                try
                {
                    foreach (var item in dg.SelectedItems)
                    {
                        // GetCellContent returns null for rows whose cells have not been
                        // generated, and those rows are left out of the export.
                        if (dg.Columns[0].GetCellContent(item) != null)
                        {
                            DataGridCell cell = dg.Columns[0].GetCellContent(item).Parent as DataGridCell;
                            Export.DataExport.SelectedForExport.Add(((TextBlock)cell.Content).Text);
                        }
                    }
                    Export.DataExport.GenerateXmlList();
                    MnuDataExport_Click(sender, e);
                }
                catch (Exception ex)
                {
                    Log.Write(Log.Level.Error, MethodBase.GetCurrentMethod()?.ToString() + ": " + ex.Message, ex.ToString());
                    MessageBox.Show(MethodBase.GetCurrentMethod()?.ToString() + ": " + ex.Message + "\n\nFor more details see log.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    Export.DataExport.ClearXmlList();
                }
            }
            else
            {
                MessageBox.Show("no items selected");
            }
        }
        #endregion
        #region CtxExportAsExcelSheet
        /// <summary>
        /// Hands the grid itself to the Excel export handler and opens the export window in Excel
        /// mode, without collecting row IDs.
        /// </summary>
        private void CtxExportAsExcelSheet_Click(object sender, RoutedEventArgs e)
        {

            Export.DataExport.isExcelexport = true;
            Export.DataExport.isXMLexport = false;

            Export.ExcelExportHandler.ExcelexportGrid = GrdListGridView;

            MnuDataExport_Click(sender, e);
        }
        #endregion
        #region CtxQSOHandling
        /// <summary>
        /// Opens the selected grid row in the QSO tab in edit mode. Only the first selected row is
        /// accepted. A second selected row, or a first row whose cell content is null, shows the
        /// 'select only one' message and aborts before anything is loaded.
        /// </summary>
        private void CtxQSOHandling_Click(object sender, RoutedEventArgs e)
        {
            triggeredByContextMenu = true;

            var dg = GrdListGridView;
            int counter = 0;
            // selectedQSO is emptied first, so a stale ID cannot be reselected if no row is read.
            selectedQSO = string.Empty;
            if (dg != null)
            {
                try
                {
                    foreach (var item in dg.SelectedItems)
                    {
                        counter++;
                        if ((dg.Columns[0].GetCellContent(item) != null) && (counter == 1))
                        {
                            DataGridCell cell = dg.Columns[0].GetCellContent(item).Parent as DataGridCell;
                            selectedQSO = ((TextBlock)cell.Content).Text;
                        }
                        else
                        {
                            MessageBox.Show("Please select only one QSO to edit!");
                            return;
                        }
                    }


                    triggeredByContextMenu = true;
                    // LoadQSOList finds selectedQSO among the QSO keys and selects that entry,
                    // which fills the form before edit mode is switched on below.
                    LoadQSOList();
                    TabQSO.Focus();
                    BtnEditSelectedQSO_Click(sender, e);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(MethodBase.GetCurrentMethod()?.ToString() + ": " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                MessageBox.Show("no items selected");
            }
        }
        #endregion
        #region TxtMaxResults
        /// <summary>
        /// Keeps maxResults valid while the user types. Empty text means 500 while the box stays
        /// empty. Zero or negative numbers are replaced by 500. Non-numeric text shows a warning
        /// and resets both the value and the box to 500. Writing Text here raises this handler
        /// again, and the second pass sees '500' and accepts it.
        /// </summary>
        private void TxtMaxResults_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (int.TryParse(TxtMaxResults.Text, out int result) || string.IsNullOrEmpty(TxtMaxResults.Text))
            {
                if (string.IsNullOrEmpty(TxtMaxResults.Text))
                {
                    maxResults = 500;
                }
                else if (result > 0)
                {
                    maxResults = result;
                }
                else
                {
                    maxResults = 500;
                    TxtMaxResults.Text = maxResults.ToString();
                }

            }
            else
            {
                MessageBox.Show("Only numbers allowed!", "Wrong input!", MessageBoxButton.OK, MessageBoxImage.Warning);
                maxResults = 500;
                TxtMaxResults.Text = "500";
            }



        }
        private void TxtMaxResults_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Return or Tab reloads the list with the new limit, or reruns the active search.
            if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Tab)
            {
                BtnRefreshList_Click(sender, e);
            }
        }
        #endregion
        #region TxtSearchText ... ClearSearch
        /// <summary>
        /// Restores the gray placeholder text, which BtnRefreshList_Click treats as no search.
        /// </summary>
        private void BtnClearSearch_Click(object sender, RoutedEventArgs e)
        {
            TxtSearchText.Foreground = Brushes.Gray;
            TxtSearchText.Text = "search text";
        }
        /// <summary>
        /// On Return, '*' wildcards are turned into SQL '%' before searching, so AB* becomes AB%.
        /// The box keeps showing the converted text afterwards.
        /// </summary>
        private void TxtSearchText_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                TxtSearchText.Text = TxtSearchText.Text.Replace('*', '%');
                BtnSearch_Click(sender, e);
            }
        }
        /// <summary>
        /// Each time the box gains focus it is emptied, including any earlier search text, and the
        /// text colour switches to black.
        /// </summary>
        private void TxtSearchText_GotFocus(object sender, RoutedEventArgs e)
        {
            TxtSearchText.Text = string.Empty;
            TxtSearchText.Foreground = Brushes.Black;
        }
        #endregion
        #region Search
        /// <summary>
        /// Turns the header chosen in the search combo back into its column name through
        /// ListHeaders and filters the grid with a LIKE condition. For example, header Call with
        /// text AB% gives QSOCall like 'AB%'. If no header matches, the condition stays empty and
        /// is still passed to FillGrid.
        /// </summary>
        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(cmbSearchWhere.Text))
            {
                return;
            }

            string searchCondition = string.Empty;

            foreach (KeyValuePair<string, string> item in ListHeaders)
            {
                if (cmbSearchWhere.Text == item.Value)
                {
                    // The search text goes through EscapeSql, so a quote inside it is doubled
                    // rather than closing the literal.
                    searchCondition = item.Key.ToString() + " like " + "'" + EscapeSql(TxtSearchText.Text) + "'";
                }
            }

            DB.dtTable.Clear();
            DB.FillGrid(searchCondition);
            StbInfo.Content = "\t" + GrdListGridView.Items.Count.ToString() + " QSOs listed";
        }

        #endregion
        #region TabListQSOs GotFocus
        private void TabListQSOs_GotFocus(object sender, RoutedEventArgs e)
        {
            StbInfo.Visibility = Visibility.Visible;
            StbInfo.Content = "\t" + GrdListGridView.Items.Count.ToString() + " QSOs listed";
        }
        #endregion
        #region BtnClose
        /// <summary>
        /// Empties the grid's table, hides the list tab and moves focus to the first tab that is
        /// still visible. If no tab is visible, the whole tab control is hidden.
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            DB.dtTable.Clear();
            TabListQSOs.Visibility = Visibility.Hidden;

            int counter = 0;
            foreach (TabItem item in TabControl1.Items)
            {
                if (item.IsVisible == true)
                {
                    counter++;
                    item.Focus();
                    break;
                }
            }

            if (counter == 0)
            {
                TabControl1.Visibility = Visibility.Hidden;
            }
            StbInfo.Content = null;
        }
        #endregion
        #endregion
        #region NEW
        /// <summary>
        /// Saves the form as a new QSO. It checks the callsign, the time-error flag left by the
        /// time boxes, and the date and time parse. It then fills the DB insert dictionaries and
        /// joins them into matching column and value lists for DB.DataInsert. Afterwards the form
        /// is cleared, the grid refreshed and the QSO selector rebuilt.
        /// </summary>
        private void BtnAddQSO_Click(object sender, RoutedEventArgs e)
        {
            if (CheckCallSignError())
            {
                return;
            }

            // gotDateTimeError comes from the start and end lost-focus handlers, which flag hours
            // above 23 and minutes or seconds above 59.
            if (gotDateTimeError)
            {
                MessageBox.Show("Invalid date or time format!\nNo letters allowed (like '10:00 h'). Use hh:mm(:ss)", "Please check date/time!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            string keys = string.Empty;
            string values = string.Empty;
            DateTime dateTimeStart;
            DateTime dateTimeEnd;

            // Each time text is appended to the parsed date's short date string, so a time of
            // 14:30 becomes that day at 14:30. Both start and end must parse, or nothing is saved.
            if (DateTime.TryParse(TxtQSODate.Text, out DateTime contactDate)
                && DateTime.TryParse(contactDate.ToShortDateString() + " " + TxtQSOStartDateTime.Text, out _)
                && DateTime.TryParse(contactDate.ToShortDateString() + " " + TxtQSOEndDateTime.Text, out _))
            {
                dateTimeStart = Convert.ToDateTime(contactDate.ToShortDateString() + " " + TxtQSOStartDateTime.Text);
                dateTimeEnd = Convert.ToDateTime(contactDate.ToShortDateString() + " " + TxtQSOEndDateTime.Text);
            }
            else
            {
                MessageBox.Show("Incorrect date/time formats in QSO date box!", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Band, mode and country are optional here and are saved as empty strings when nothing
            // is selected. The edit path stores 'not selected' instead.
            string band;
            if (CmbBand.SelectedIndex != -1)
            {
                band = CmbBand.SelectedItem.ToString();
            }
            else
            {
                band = string.Empty;
            }

            string mode;
            if (CmbMode.SelectedIndex != -1)
            {
                mode = CmbMode.SelectedItem.ToString();
            }
            else
            {
                mode = string.Empty;
            }

            string country;
            if (CmbCountry.SelectedIndex != -1)
            {
                country = CmbCountry.SelectedItem.ToString();
            }
            else
            {
                country = string.Empty;
            }

            // Frequency text that does not parse under the current culture is saved as 0.0.
            double qsoFrq = 0.0;

            if (double.TryParse(TxtFrequency.Text, out double frqToDouble))
            {
                qsoFrq = frqToDouble;
            }

            QSO newQSO = new QSO()
            {
                Created = DateTime.Now,
                CreatedBy = StaticData.UserName,

                Start = dateTimeStart,
                End = dateTimeEnd,
                Frequency = qsoFrq,
                Band = band,
                Mode = mode,

                Call = TxtCallSign.Text,
                Name = TxtName.Text,
                RST_sent = TxtRSTsent.Text,
                RST_received = TxtRSTreceived.Text,

                DOK = TxtDOK.Text,
                Locator = TxtLocator.Text,
                State = TxtState.Text,
                QTH = TxtQTH.Text,
                Country = country,

                QSLvia = TxtQSLvia.Text,
                QSLmanager = TxtQSLmanager.Text,
                Comment = TxtComment.Text,

                IsContact = RBtnContact.IsChecked == true ? true : false,
                IsSWL = RBtnSWLreport.IsChecked == true ? true : false,

                Distrikt = TxtDistrikt.Text,
            };

            // CQ and ITU are set only when their text is a whole number; otherwise the QSO keeps
            // the default values of those properties.
            if (int.TryParse(TxtCQ.Text, out int resultCQ))
            {
                newQSO.CQ = resultCQ;
            }
            if (int.TryParse(TxtITU.Text, out int resultITU))
            {
                newQSO.ITU = resultITU;
            }

            newQSO.IOTA = TxtIOTA.Text;
            newQSO.SOTA = TxtSOTA.Text;

            // The string, double, integer and long insert dictionaries are emptied first, because
            // the ADIF import fills the same dictionaries.
            DB.DataInsertStrings.Clear();
            DB.DataInsertDoubles.Clear();
            DB.DataInsertIntegers.Clear();
            DB.DataInsertLongs.Clear();

            // Timestamps are written as yyyy-MM-dd HH:mm:ss text, so a start of 14:30 is stored
            // with the time part 14:30:00.
            DB.DataInsertStrings.Add("QSOCreated", newQSO.Created.ToString("yyyy-MM-dd HH:mm:ss"));
            DB.DataInsertStrings.Add("QSOCreatedBy", StaticData.UserName);
            DB.DataInsertStrings.Add("QSOStart", newQSO.Start.ToString("yyyy-MM-dd HH:mm:ss"));
            DB.DataInsertStrings.Add("QSOEnd", newQSO.End.ToString("yyyy-MM-dd HH:mm:ss"));
            DB.DataInsertStrings.Add("QSOBand", newQSO.Band);
            DB.DataInsertStrings.Add("QSOMode", newQSO.Mode);
            DB.DataInsertStrings.Add("QSOCall", newQSO.Call);
            DB.DataInsertStrings.Add("QSOName", newQSO.Name);
            DB.DataInsertStrings.Add("QSO_RST_Sent", newQSO.RST_sent);
            DB.DataInsertStrings.Add("QSO_RST_Received", newQSO.RST_received);
            DB.DataInsertStrings.Add("QSO_DOK", newQSO.DOK);
            DB.DataInsertStrings.Add("QSO_Locator", newQSO.Locator);
            DB.DataInsertStrings.Add("QSOState", newQSO.State);
            DB.DataInsertStrings.Add("QSO_QTH", newQSO.QTH);
            DB.DataInsertStrings.Add("QSOCountry", newQSO.Country);
            DB.DataInsertStrings.Add("QSO_Comment", newQSO.Comment);
            DB.DataInsertStrings.Add("QSO_QSLvia", newQSO.QSLvia);
            DB.DataInsertStrings.Add("QSO_QSLManager", newQSO.QSLmanager);
            DB.DataInsertStrings.Add("QSO_Distr", newQSO.Distrikt);
            DB.DataInsertStrings.Add("QSO_IOTA", newQSO.IOTA);
            DB.DataInsertStrings.Add("QSO_SOTA", newQSO.SOTA);
            DB.DataInsertIntegers.Add("QSO_CQ", newQSO.CQ);
            DB.DataInsertIntegers.Add("QSO_ITU", newQSO.ITU);
            DB.DataInsertBool.Add("QSO_IsContact", newQSO.IsContact);
            DB.DataInsertBool.Add("QSO_IsSWL", newQSO.IsSWL);
            DB.DataInsertDoubles.Add("QSOfrequency", newQSO.Frequency);

            // Column names and values are appended in the same pass, so the n-th name always pairs
            // with the n-th value. The first entry starts each list without a leading comma.
            // String values are quoted and escaped.
            foreach (KeyValuePair<string, string> item in DB.DataInsertStrings)
            {
                if (string.IsNullOrEmpty(keys))
                {
                    keys = item.Key;
                    values = "'" + EscapeSql(item.Value) + "'";
                }
                else
                {
                    keys = keys + ", " + item.Key;
                    values = values + ", '" + EscapeSql(item.Value) + "'";
                }
            }

            // Doubles use the en-US culture, so the decimal separator is a point whatever the
            // user's locale. The format keeps at least one and at most five decimals: 7 gives 7.0,
            // 14.2 gives 14.2 and 3.573456 gives 3.57346.
            foreach (KeyValuePair<string, double> item in DB.DataInsertDoubles)
            {
                if (string.IsNullOrEmpty(keys))
                {
                    keys = item.Key;
                    values = item.Value.ToString("####0.0####", CultureInfo.CreateSpecificCulture("en-US"));
                }
                else
                {
                    keys = keys + ", " + item.Key;
                    values = values + ", " + item.Value.ToString("####0.0####", CultureInfo.CreateSpecificCulture("en-US"));
                }
            }

            // Integers and longs are written unquoted in their default text form.
            foreach (KeyValuePair<string, int> item in DB.DataInsertIntegers)
            {
                if (string.IsNullOrEmpty(keys))
                {
                    keys = item.Key;
                    values = item.Value.ToString();
                }
                else
                {
                    keys = keys + ", " + item.Key;
                    values = values + ", " + item.Value.ToString();
                }
            }
            foreach (KeyValuePair<string, long> item in DB.DataInsertLongs)
            {
                if (string.IsNullOrEmpty(keys))
                {
                    keys = item.Key;
                    values = item.Value.ToString();
                }
                else
                {
                    keys = keys + ", " + item.Key;
                    values = values + ", " + item.Value.ToString();
                }
            }

            // Booleans are written unquoted as True or False.
            foreach (KeyValuePair<string, bool> item in DB.DataInsertBool)
            {
                if (string.IsNullOrEmpty(keys))
                {
                    keys = item.Key;
                    values = item.Value.ToString();
                }
                else
                {
                    keys = keys + ", " + item.Key;
                    values = values + ", " + item.Value.ToString();
                }
            }
            string logQsoString = "Call: " + newQSO.Call + " on " + newQSO.Start.ToString();
            // gotError is reset before the insert and read after it to decide whether the new QSO
            // is logged as saved.
            gotError = false;
            DB.DataInsert("QSO", keys, values);
            if (!gotError)
            {
                Log.Write(Log.Level.Log, "New QSO saved. " + logQsoString);
            }


            // Clearing the form returns it to new-entry state. The selector is then rebuilt from
            // the database so that it includes the new QSO.
            BtnClearFields_Click(sender, e);
            BtnRefreshList_Click(sender, e);

            DB.GenerateQSOshortList();
            LoadQSOList();
        }
        /// <summary>
        /// Returns true, after showing a message, when the callsign box is empty or longer than 20
        /// characters. Callers abort their save when it returns true.
        /// </summary>
        private bool CheckCallSignError()
        {

            bool callIsNull;
            if (string.IsNullOrEmpty(TxtCallSign.Text))
            {
                callIsNull = true;
                MessageBox.Show("Error. Callsign empty.", "Callsign missing", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                callIsNull = false;
            }

            bool callIsTooLong;
            if (TxtCallSign.Text.Length > 20)
            {
                callIsTooLong = true;
                MessageBox.Show("Error. Callsign longer than " + 20.ToString() + " digits.", "Callsign too long", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                callIsTooLong = false;
            }

            if (callIsNull || callIsTooLong)
            {
                return true;
            }

            return false;
        }

        #endregion
        #region Apply changes
        /// <summary>
        /// Reloads a combo only when its changed flag in StaticData is set, for example by the DXCC
        /// update menu item. The flag is then cleared, so each change causes exactly one reload.
        /// </summary>
        private void TabQSO_GotFocus(object sender, RoutedEventArgs e)
        {
            StbInfo.Content = string.Empty;

            //Import band and mode settings from db if required
            if (StaticData.bandSettingsChanged)
            {
                LoadBands();
                StaticData.bandSettingsChanged = false;
            }
            if (StaticData.modeSettingsChanged)
            {
                LoadModes();
                StaticData.modeSettingsChanged = false;
            }
            if (StaticData.dxccSettingsChanged)
            {
                LoadDXCC();
                StaticData.dxccSettingsChanged = false;
            }
        }
        /// <summary>
        /// Rebuilds the QSO selector from a fresh DB.GenerateFullQSOList read, adding one entry per
        /// QSO in QSOCol order. While filling, it remembers the entry whose key matches
        /// selectedQSO. It then selects lastSelectedIndex, which raises the selection handler and
        /// loads that QSO into the form.
        /// </summary>
        private void LoadQSOList()
        {
            QSO_ID_List.Clear();
            CmbSelectQSO.Items.Clear();

            // Repopulates QSO.QSOCol, which the selection handler, the previous-contact list and
            // the delete confirmation all read.
            DB.GenerateFullQSOList();

            foreach (KeyValuePair<long, QSO> item in QSO.QSOCol)
            {
                // QSOCount is formatted with '#00', so 7 shows as '07 | ...' and 123 stays 123.
                // The selection handler matches an entry to the QSO whose QSOCount is one more
                // than the entry's index.
                CmbSelectQSO.Items.Add(item.Value.QSOCount.ToString("#00") + " | " + item.Value.Call.ToString() + ", " + item.Value.Locator.ToString() + ", " + item.Value.Start.ToString() + ", " + item.Value.Band.ToString() + "," + " " + item.Value.Mode.ToString());

                if (!QSO_ID_List.ContainsKey(item.Key))
                {
                    QSO_ID_List.Add(item.Key, item.Value.QSOCount);
                }
                // selectedQSO is compared as text with the key, because it was read from a grid
                // cell.
                if (item.Key.ToString() == selectedQSO)
                {
                    lastSelectedIndex = (CmbSelectQSO.Items.Count - 1);
                }
            }

            // If no entry matched this time, the index from an earlier match or edit stays in
            // effect.
            if (lastSelectedIndex != -99)
            {
                CmbSelectQSO.SelectedIndex = lastSelectedIndex;
            }

            // With nothing selected there is nothing to edit, so the Edit button is disabled.
            if (CmbSelectQSO.SelectedIndex == -1)
            {
                BtnEditSelectedQSO.IsEnabled = false;
            }
        }
        /// <summary>
        /// Shows the chosen QSO read-only. It switches to the QSO tab, locks the fields, and copies
        /// every field of the QSO whose QSOCount is the selected index plus one, so index 0 shows
        /// QSOCount 1. With no selection (index -1) nothing matches and the boxes keep their text.
        /// The earlier contacts with the shown callsign are listed at the end.
        /// </summary>
        private void CmbSelectQSO_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!TabQSO.IsSelected)
            {
                TabQSO.IsSelected = true;
            }

            // Fields are locked first, so selecting a QSO never leaves it editable; only
            // BtnEditSelectedQSO_Click unlocks them.
            DeactivateQSOfields();

            BtnDeleteQSO.IsEnabled = CmbSelectQSO.SelectedIndex != -1 ? true : false;
            // While a QSO is shown, Add is disabled so that its field values cannot be saved again
            // as a new QSO.
            if (CmbSelectQSO.SelectedIndex != -1)
            {
                BtnAddQSO.IsEnabled = false;
                BtnEditSelectedQSO.IsEnabled = true;
            }

            foreach (KeyValuePair<long, QSO> item in QSO.QSOCol)
            {
                // Entries were added in QSOCol order with QSOCount labels, so QSOCount - 1 gives
                // the entry's index.
                if (item.Value.QSOCount - 1 == CmbSelectQSO.SelectedIndex)
                {
                    LblDBid.Content = item.Value.DbId.ToString();
                    // This ID is the target of the QSO-tab delete button.
                    selectedQSOidInQSOWindow = item.Value.DbId;
                    // The stored start is split into a date box and a time box with seconds. Apply
                    // joins them again.
                    TxtQSODate.Text = item.Value.Start.ToShortDateString();
                    TxtQSOStartDateTime.Text = item.Value.Start.ToLongTimeString();
                    TxtQSOEndDateTime.Text = item.Value.End.ToLongTimeString();
                    TxtFrequency.Text = item.Value.Frequency.ToString();
                    // A missing band clears the band combo only when there is no positive
                    // frequency. When a frequency is present, the combo keeps its current
                    // selection.
                    if (item.Value.Band == "not selected" || item.Value.Band == null || string.IsNullOrEmpty(item.Value.Band))
                    {
                        if (string.IsNullOrEmpty(TxtFrequency.Text) || !(item.Value.Frequency > 0.0))
                        {
                            CmbBand.SelectedIndex = -1;
                        }
                    }
                    else
                    {
                        // SelectedValue selects the combo item whose text equals the stored band
                        // name; a name with no matching item selects nothing.
                        CmbBand.SelectedValue = item.Value.Band;
                    }

                    CmbMode.SelectedValue = item.Value.Mode;
                    TxtCallSign.Text = item.Value.Call;
                    TxtRSTsent.Text = item.Value.RST_sent.ToString();
                    TxtRSTreceived.Text = item.Value.RST_received.ToString();
                    TxtDOK.Text = item.Value.DOK.ToString();
                    TxtLocator.Text = item.Value.Locator.ToString();
                    TxtState.Text = item.Value.State.ToString();
                    TxtName.Text = item.Value.Name.ToString();
                    TxtQTH.Text = item.Value.QTH.ToString();
                    // Country is matched against the full 'prefix - entity' entry text, which is
                    // the form the add and edit paths store.
                    CmbCountry.SelectedValue = item.Value.Country;

                    if (item.Value.IsContact)
                    {
                        RBtnContact.IsChecked = true;
                    }
                    else
                    {
                        RBtnContact.IsChecked = false;
                    }
                    if (item.Value.IsSWL)
                    {
                        RBtnSWLreport.IsChecked = true;
                    }
                    else
                    {
                        RBtnSWLreport.IsChecked = false;
                    }

                    TxtComment.Text = item.Value.Comment.ToString();
                    TxtQSLvia.Text = item.Value.QSLvia.ToString();
                    TxtQSLmanager.Text = item.Value.QSLmanager.ToString();
                    TxtDOK.Text = item.Value.DOK;
                    TxtDistrikt.Text = item.Value.Distrikt;
                    if (string.IsNullOrEmpty(item.Value.CQ.ToString()) == false)
                    {
                        TxtCQ.Text = item.Value.CQ.ToString();
                    }

                    if (string.IsNullOrEmpty(item.Value.ITU.ToString()) == false)
                    {

                        TxtITU.Text = item.Value.ITU.ToString();
                    }

                    TxtIOTA.Text = item.Value.IOTA;
                    TxtSOTA.Text = item.Value.SOTA;

                    TabQSO.Focus();
                }
            }

            // Runs on every selection change and lists the earlier contacts with the shown
            // callsign in InfoBox.
            CheckForPreviousQSOs(TxtCallSign.Text);
        }

        /// <summary>
        /// Switches the shown QSO into edit mode. isEdited is set, Apply is marked red and enabled,
        /// the fields are unlocked, and Previous and Next are disabled so the selection cannot move
        /// away from the QSO being edited.
        /// </summary>
        private void BtnEditSelectedQSO_Click(object sender, RoutedEventArgs e)
        {
            if (triggeredByContextMenu)
            {
                triggeredByContextMenu = false;
            }
            isEdited = true;
            BtnApplyChanges.Background = Brushes.Red;
            ActivateQSOfields();
            BtnApplyChanges.IsEnabled = true;
            BtnEditSelectedQSO.IsEnabled = false;
            BtnAddQSO.IsEnabled = false;
            BtnDeleteQSO.IsEnabled = true;
            // The current index is stored so that LoadQSOList reselects this entry after the
            // changes are saved.
            lastSelectedIndex = CmbSelectQSO.SelectedIndex;
            BtnPreviousQSO.IsEnabled = false;
            BtnPreviousQSO.Foreground = Brushes.LightGray;
            BtnNextQSO.IsEnabled = false;
            BtnNextQSO.Foreground = Brushes.LightGray;

        }
        /// <summary>
        /// Locks the QSO form for viewing. The QRZcom button follows StaticData.qrzCOMdoesWork,
        /// even while the other fields are locked: it stays enabled and visible when the flag is
        /// true and hidden otherwise.
        /// </summary>
        private void DeactivateQSOfields()
        {
            TxtQSODate.IsEnabled = false;
            TxtQSOStartDateTime.IsEnabled = false;
            TxtQSOEndDateTime.IsEnabled = false;
            TxtFrequency.IsEnabled = false;
            CmbBand.IsEnabled = false;

            CmbMode.IsEnabled = false;

            TxtCallSign.IsEnabled = false;
            BtnHamQTH.IsEnabled = false;
            if (StaticData.qrzCOMdoesWork == false)
            {
                BtnQRZcom.IsEnabled = false;
                BtnQRZcom.Visibility = Visibility.Hidden;
            }
            else
            {
                BtnQRZcom.IsEnabled = true;
                BtnQRZcom.Visibility = Visibility.Visible;
            }

            TxtRSTsent.IsEnabled = false;
            BtnRSTsent59.IsEnabled = false;
            TxtRSTreceived.IsEnabled = false;
            BtnRSTrcvd59.IsEnabled = false;

            TxtLocator.IsEnabled = false;
            TxtState.IsEnabled = false;
            TxtName.IsEnabled = false;
            TxtQTH.IsEnabled = false;
            CmbCountry.IsEnabled = false;
            RBtnContact.IsEnabled = false;
            RBtnSWLreport.IsEnabled = false;
            TxtComment.IsEnabled = false;
            TxtQSLvia.IsEnabled = false;
            TxtQSLmanager.IsEnabled = false;
        }
        /// <summary>
        /// Unlocks the QSO form. The two lookup buttons are enabled only when their StaticData
        /// availability flags are true.
        /// </summary>
        private void ActivateQSOfields()
        {
            TxtQSODate.IsEnabled = true;
            TxtQSOStartDateTime.IsEnabled = true;
            TxtQSOEndDateTime.IsEnabled = true;
            TxtFrequency.IsEnabled = true;
            CmbBand.IsEnabled = true;

            CmbMode.IsEnabled = true;

            TxtCallSign.IsEnabled = true;
            if (StaticData.hamQTHdoesWork)
            {
                BtnHamQTH.IsEnabled = true;
            }
            else
            {
                BtnHamQTH.IsEnabled = false;
            }
            if (StaticData.qrzCOMdoesWork)
            {
                BtnQRZcom.IsEnabled = true;
            }
            else
            {
                BtnQRZcom.IsEnabled = false;
            }
            TxtRSTsent.IsEnabled = true;
            BtnRSTsent59.IsEnabled = true;
            TxtRSTreceived.IsEnabled = true;
            BtnRSTrcvd59.IsEnabled = true;

            TxtLocator.IsEnabled = true;
            TxtState.IsEnabled = true;
            TxtName.IsEnabled = true;
            TxtQTH.IsEnabled = true;
            CmbCountry.IsEnabled = true;
            RBtnContact.IsEnabled = true;
            RBtnSWLreport.IsEnabled = true;
            TxtComment.IsEnabled = true;
            TxtQSLvia.IsEnabled = true;
            TxtQSLmanager.IsEnabled = true;
        }
        /// <summary>
        /// Writes the edited form back to the QSO whose ID is shown in LblDBid. It does nothing
        /// outside edit mode. It checks callsign, times, date, CQ and ITU, stores 'not selected'
        /// for an empty band, mode or country, and may offer to derive the band from the frequency.
        /// After the update it reloads the selector and the grid, shows the saved QSO read-only
        /// again and restores the view-mode buttons.
        /// </summary>
        private void BtnApplyChanges_Click(object sender, RoutedEventArgs e)
        {
            if (!isEdited)
            {
                return;
            }

            if (CheckCallSignError())
            {
                return;
            }

            double qsoFrq = 0.0;
            string band = string.Empty;
            string mode = string.Empty;
            string country = string.Empty;

            // Frequency is parsed here with the user's culture. The SQL text below formats it
            // again with a point decimal separator.
            if (double.TryParse(TxtFrequency.Text, out double result))
            {
                gotError = false;
                qsoFrq = result;
            }
            else
            {
                gotError = true;
            }

            bool dateTimesConverted;
            if (DateTime.TryParse(TxtQSOStartDateTime.Text, out _))
            {
                gotError = false;
                dateTimesConverted = true;
            }
            else
            {
                gotError = true;
                dateTimesConverted = false;
            }
            // The end time is checked only if the start time parsed, so a failure in either one
            // stops the save further down.
            if (dateTimesConverted && DateTime.TryParse(TxtQSOEndDateTime.Text, out _))
            {
                gotError = false;
                dateTimesConverted = true;
            }
            else
            {
                gotError = true;
                dateTimesConverted = false;
            }

            bool isContact = false;
            bool isSWL = false;
            // Contact and SWL are written as a pair, and at most one of them is true.
            if (RBtnContact.IsChecked == true)
            {
                isContact = true;
            }
            else if (RBtnSWLreport.IsChecked == true)
            {
                isSWL = true;
            }

            if (string.IsNullOrEmpty(TxtQSOStartDateTime.Text))
            {
                TxtQSOStartDateTime.Text = DateTime.MinValue.ToShortTimeString();
            }
            if (string.IsNullOrEmpty(TxtQSOEndDateTime.Text))
            {
                TxtQSOEndDateTime.Text = DateTime.MinValue.ToShortTimeString();
            }


            DateTime dateTimeStart;
            DateTime dateTimeEnd;

            // Start and end are rebuilt from the date text plus each time text. If the date does
            // not parse or a time failed, a warning is shown and nothing is written.
            if (dateTimesConverted && DateTime.TryParse(TxtQSODate.Text, out DateTime tempdatetime))
            {
                dateTimeStart = Convert.ToDateTime(tempdatetime.ToShortDateString() + " " + TxtQSOStartDateTime.Text);
                dateTimeEnd = Convert.ToDateTime(tempdatetime.ToShortDateString() + " " + TxtQSOEndDateTime.Text);
            }
            else
            {
                MessageBox.Show("Incorrect date/time formats in QSO date box!", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            bool missingBand = false;
            // An empty band combo is stored as the text 'not selected', the same marker the
            // selection handler treats as a missing band.
            if (CmbBand.SelectedIndex == -1 || string.IsNullOrEmpty(CmbBand.SelectedValue.ToString()))
            {
                band = "not selected";
                missingBand = true;
            }
            else
            {
                band = CmbBand.SelectedValue.ToString();
                missingBand = false;
            }

            if (CmbMode.SelectedIndex == -1 || string.IsNullOrEmpty(CmbMode.SelectedValue.ToString()))
            {
                mode = "not selected";
            }
            else
            {
                mode = CmbMode.SelectedValue.ToString();
            }

            if (CmbCountry.SelectedIndex == -1 || string.IsNullOrEmpty(CmbCountry.SelectedValue.ToString()))
            {
                country = "not selected";
            }
            else
            {
                country = CmbCountry.SelectedValue.ToString();
            }

            // When the band is missing but the frequency text has a decimal separator, the user
            // may let FindBandByFrequency choose a band. The combo's new selection is used only if
            // a band was found, so 14.2 picks whichever band's range contains 14.2.
            if (missingBand == true)
            {
                if (TxtFrequency.Text.Contains(",") == true || TxtFrequency.Text.Contains(".") == true)
                {
                    if (System.Windows.MessageBox.Show("Your had not selected a band for this QSO.\nValmeZo found one for you - if you want to edit the QSO and keep it klick 'yes'.", "ValmeZo AI has stepped in :)", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        FindBandByFrequency();
                        band = CmbBand.SelectedIndex != -1 ? CmbBand.SelectedValue.ToString() : band;
                    }
                }
            }

            // Unlike adding, editing requires CQ and ITU to be whole numbers; an empty box stops
            // the save with a message.
            int qsoCQ;
            if (int.TryParse(TxtCQ.Text, out int resultCQ))
            {
                qsoCQ = resultCQ;
            }
            else
            {
                MessageBox.Show("CQ must be a number / integer.", "Wrong input.", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            int qsoITU;
            if (int.TryParse(TxtITU.Text, out int resultITU))
            {
                qsoITU = resultITU;
            }
            else
            {
                MessageBox.Show("ITU zone must be a number / integer.", "Wrong input.", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Builds the SET clause. Text values go through EscapeSql, the frequency uses en-US
            // formatting, CQ and ITU are quoted, booleans are written as True or False, and the
            // modified-by and modified-at columns are filled in.
            string sql = "QSOStart = '" + dateTimeStart.ToString("yyyy-MM-dd HH:mm:ss") + "', QSOEnd = '" + dateTimeEnd.ToString("yyyy-MM-dd HH:mm:ss") + "', QSOFrequency = " + qsoFrq.ToString("####0.0####", CultureInfo.CreateSpecificCulture("en-US")) + ", QSOBand = '" + EscapeSql(band) + "', QSOMode = '" + EscapeSql(mode) + "', QSOCall = '" + EscapeSql(TxtCallSign.Text) + "', QSOName = '" + EscapeSql(TxtName.Text) + "', QSO_RST_Sent = '" + EscapeSql(TxtRSTsent.Text) + "', QSO_RST_Received = '" + EscapeSql(TxtRSTreceived.Text) + "', QSO_DOK = '" + EscapeSql(TxtDOK.Text) + "', QSO_Distr = '" + EscapeSql(TxtDistrikt.Text) + "', QSO_CQ = '" + qsoCQ.ToString() + "', QSO_ITU = '" + qsoITU.ToString() + "', QSO_IOTA = '" + EscapeSql(TxtIOTA.Text) + "', QSO_SOTA = '" + EscapeSql(TxtSOTA.Text) + "', QSO_Locator = '" + EscapeSql(TxtLocator.Text) + "', QSOState = '" + EscapeSql(TxtState.Text) + "', QSO_QTH = '" + EscapeSql(TxtQTH.Text) + "', QSOCountry = '" + EscapeSql(country) + "', QSO_IsContact = " + isContact.ToString() + ", QSO_IsSWL = " + isSWL.ToString() + ", QSO_Comment = '" + EscapeSql(TxtComment.Text) + "', QSO_QSLvia = '" + EscapeSql(TxtQSLvia.Text) + "', QSO_QSLManager = '" + EscapeSql(TxtQSLmanager.Text) + "', QSOModifiedBy = '" + EscapeSql(StaticData.UserName) + "', QSOModified = '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "'";

            // The update runs only if gotError is false after the checks above. A database
            // exception is logged and shown, and it sets gotError, so no success message appears.
            if (!gotError)
            {
                try
                {
                    logShortText = "QSO DB ID " + LblDBid.Content?.ToString() + " " + TxtCallSign.Text + ",\nQSO Start: " + TxtQSODate.Text + " " + TxtQSOStartDateTime.Text;
                    DB.DataUpdate("QSO", sql, "ID = " + LblDBid.Content?.ToString());
                    // The connection is closed after the update, and in the error branch as well.
                    DB.CloseCon();
                    //Alle QSos neu laden
                    LoadQSOList();
                    Log.Write(Log.Level.Log, "QSO edited: " + logShortText);
                }

                catch (Exception ex)
                {
                    DB.CloseCon();
                    Log.Write(Log.Level.Error, ex.Message, ex.ToString());
                    MessageBox.Show("Error after editing QSO!\n" + MethodBase.GetCurrentMethod()?.ToString() + ": " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    gotError = true;
                }
            }


            //Liste aktualisieren
            LoadQSOList();
            // After saving, the selector and the grid are reloaded. lastSelectedIndex still points
            // at the edited entry, so that entry is selected again.
            BtnRefreshList_Click(sender, e);

            //qso_Call loeschen
            qso_Call = null;

            if (!gotError)
            {
                StbInfo.Content = "\tQSO updated successfully " + DateTime.Now;
            }

            //Hintergrund setzen und button sperren
            CmbSelectQSO_SelectionChanged(sender, null);
            // Just before this, the selection handler was called directly to refill the form from
            // the reloaded data; the buttons now return to view mode.
            BtnApplyChanges.Background = Brushes.Transparent;
            BtnApplyChanges.IsEnabled = false;
            BtnEditSelectedQSO.IsEnabled = true;
            BtnAddQSO.IsEnabled = false;
            BtnDeleteQSO.IsEnabled = CmbSelectQSO.SelectedIndex != -1 ? true : false;
            BtnPreviousQSO.IsEnabled = true;
            BtnPreviousQSO.Foreground = Brushes.Black;
            BtnNextQSO.IsEnabled = true;
            BtnNextQSO.Foreground = Brushes.Black;

            // Locking comes last, so the form ends read-only after the save.
            DeactivateQSOfields();
        }
        #endregion
        #region button clear fields
        /// <summary>
        /// Puts the form into new-entry state. Edit mode is switched off, the ID shows '---', the
        /// date is today, both RST boxes are 59, band and mode are preset, and all other fields are
        /// empty. Add is enabled and Apply and Edit are disabled.
        /// </summary>
        private void BtnClearFields_Click(object sender, RoutedEventArgs e)
        {
            isEdited = false;
            LblDBid.Content = "---";
            TxtQSODate.Background = System.Windows.Media.Brushes.Transparent;
            TxtQSODate.Text = DateTime.Now.ToShortDateString();
            TxtQSOStartDateTime.Clear();
            TxtQSOEndDateTime.Clear();
            TxtFrequency.Clear();

            // The preset band and mode replace whatever the previous QSO had selected.
            SelectPresetBand();
            SelectPresetMode();

            TxtCallSign.Clear();
            TxtRSTsent.Text = "59";
            TxtRSTreceived.Text = "59";
            TxtDOK.Clear();
            TxtLocator.Clear();
            TxtState.Clear();
            TxtName.Clear();
            TxtQTH.Clear();
            CmbCountry.SelectedIndex = -1;
            TxtComment.Clear();
            TxtQSLvia.Clear();
            TxtQSLmanager.Clear();
            InfoBox.Clear();
            TxtDOK.Clear();
            TxtDistrikt.Clear();
            TxtCQ.Clear();
            TxtITU.Clear();
            TxtIOTA.Clear();
            TxtSOTA.Clear();
            BtnApplyChanges.Background = Brushes.Transparent;
            BtnApplyChanges.IsEnabled = false;
            BtnEditSelectedQSO.IsEnabled = false;
            BtnAddQSO.IsEnabled = true;
            BtnPreviousQSO.IsEnabled = true;
            BtnPreviousQSO.Foreground = Brushes.Black;
            BtnNextQSO.IsEnabled = true;
            BtnNextQSO.Foreground = Brushes.Black;

            // Clearing the selection raises the selection handler whenever the index actually
            // changes, and that handler locks the fields. ActivateQSOfields therefore has to run
            // after this line.
            CmbSelectQSO.SelectedIndex = -1;
            ActivateQSOfields();
            TxtCallSign.Focus();
        }
        #endregion
        #region log
        #region Log Viewer starten
        /// <summary>
        /// Toggles the log viewer: a second click closes it. Opening fills the level filter, starts
        /// with 'Show all', and loads up to logResults rows. Users with the Admin role see all
        /// users' rows; everyone else sees only their own.
        /// </summary>
        private void MnuLogViewer_Click(object sender, RoutedEventArgs e)
        {
            if (MnuLogViewer.IsChecked == true)
            {
                MnuLogViewer.IsChecked = false;
                BtnCloseLogViewer_Click(sender, e);
                return;
            }
            MnuLogViewer.IsChecked = true;

            TabControl1.Visibility = Visibility.Visible;
            TabLog.Visibility = Visibility.Visible;
            TabLog.Focus();

            //Auswahl setzen
            CmbLogShowOnly.Items.Clear();
            CmbLogShowOnly.Items.Add("Show all");
            CmbLogShowOnly.Items.Add("Application");
            CmbLogShowOnly.Items.Add("Log");
            CmbLogShowOnly.Items.Add("Warning");
            CmbLogShowOnly.Items.Add("Error");
            CmbLogShowOnly.SelectedIndex = 0;
            // The level condition has the form LogLevelText = '<level>', for example LogLevelText
            // = 'Error'.
            logCondX = "LogLevelText = '" + CmbLogShowOnly.SelectedValue.ToString() + "'";

            // The previous contents of the log table are cleared before each load.
            DB.logTable.Clear();

            bool isAdmin = false;
            if (StaticData.UserRole == "Admin")
            {
                isAdmin = true;
            }

            // Index 0 is 'Show all', so no level condition is used. Users without the Admin role
            // still get a LogUser condition.
            if (logCondX == "Show all" || CmbLogShowOnly.SelectedIndex == 0)
            {
                if (isAdmin)
                {
                    DB.GenerateLogViewGrid(logResults);
                }
                else
                {
                    logCondX = "LogUser = '" + EscapeSql(StaticData.UserName) + "'";
                    DB.GenerateLogViewGrid(logCondX, logResults);
                }
            }
            else
            {
                // For a specific level, users without the Admin role get the user condition
                // appended with AND, giving LogLevelText = 'Error' AND LogUser = '<user>'.
                if (!isAdmin)
                {
                    logCondX += " AND LogUser = '" + EscapeSql(StaticData.UserName) + "'";
                }


                DB.GenerateLogViewGrid(logCondX, logResults);
            }


            //Datensatzquelle zuweisen.
            grdLogView.SetBinding(DataGrid.ItemsSourceProperty, new Binding() { Source = DB.logTable });
            StbInfo.Content = "\t" + grdLogView.Items.Count.ToString() + " lines of log listed.";
        }
        #endregion
        #region ComboBox-Loglevel-Filter-Auswahl
        /// <summary>
        /// Only rebuilds the level condition. The grid reloads when the reload button is pressed or
        /// Return is hit in the row-limit box.
        /// </summary>
        private void CmbLogShowOnly_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            logCondX = "LogLevelText = '" + CmbLogShowOnly.SelectedValue?.ToString() + "'";
        }
        #endregion
        #region Button_Close
        /// <summary>
        /// Hides the log tab and moves focus to the first visible tab, or hides the whole tab
        /// control if none is visible. It also unchecks the menu item so that the next click opens
        /// the viewer again.
        /// </summary>
        private void BtnCloseLogViewer_Click(object sender, RoutedEventArgs e)
        {
            TabLog.Visibility = Visibility.Hidden;

            int counter = 0;
            foreach (TabItem item in TabControl1.Items)
            {
                if (item.IsVisible == true)
                {
                    counter++;
                    item.Focus();
                    break;
                }
            }

            if (counter == 0)
            {
                TabControl1.Visibility = Visibility.Hidden;
            }
            MnuLogViewer.IsChecked = false;
            StbInfo.Content = null;
        }
        #endregion
        #region BtnReloadLog
        /// <summary>
        /// Reloads the log grid with the current level condition and row limit, using the same
        /// Admin and non-Admin rules as opening the viewer.
        /// </summary>
        private void BtnReloadLog_Click(object sender, RoutedEventArgs e)
        {
            DB.logTable.Clear();

            bool isAdmin = false;
            if (StaticData.UserRole == "Admin")
            {
                isAdmin = true;
            }

            if (logCondX == "Show all" || CmbLogShowOnly.SelectedIndex == 0)
            {
                if (isAdmin)
                {
                    DB.GenerateLogViewGrid(logResults);
                }
                else
                {
                    logCondX = "LogUser = '" + EscapeSql(StaticData.UserName) + "'";
                    DB.GenerateLogViewGrid(logCondX, logResults);
                }
            }
            else
            {
                if (!isAdmin)
                {
                    logCondX += " AND LogUser = '" + EscapeSql(StaticData.UserName) + "'";
                }

                DB.GenerateLogViewGrid(logCondX, logResults);
            }
            StbInfo.Content = "\t" + grdLogView.Items.Count.ToString() + " lines of log listed.";
        }
        #endregion
        #region TxtLogMaxResults
        /// <summary>
        /// Applies the same validation as TxtMaxResults_TextChanged, but to the log row limit.
        /// </summary>
        private void TxtLogMaxResults_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (int.TryParse(TxtLogMaxResults.Text, out int result) || string.IsNullOrEmpty(TxtLogMaxResults.Text))
            {
                if (string.IsNullOrEmpty(TxtLogMaxResults.Text))
                {
                    logResults = 500;
                }
                else if (result > 0)
                {
                    logResults = result;
                }
                else
                {
                    logResults = 500;
                    TxtLogMaxResults.Text = logResults.ToString();
                }

            }
            else
            {
                MessageBox.Show("Only numbers allowed!", "Wrong input!", MessageBoxButton.OK, MessageBoxImage.Warning);
                logResults = 500;
                TxtLogMaxResults.Text = "500";
            }
        }
        private void TabLog_GotFocus(object sender, RoutedEventArgs e)
        {
            StbInfo.Visibility = Visibility.Visible;
            StbInfo.Content = "\t" + grdLogView.Items.Count.ToString() + " lines of log listed.";
        }
        private void TxtLogMaxResults_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Return in the row-limit box reloads the log with the new limit.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                BtnReloadLog_Click(sender, e);
            }
        }
        #endregion
        #endregion
        #region Userrole and Settings Users
        private void MnuSettingsUsers_Click(object sender, RoutedEventArgs e)
        {
            Settings.Settings_User settings_User = new Settings.Settings_User();
            settings_User.Show();
        }

        private void MnuSettingsOptions_Click(object sender, RoutedEventArgs e)
        {
            Settings.Settings_Options settings_Options = new Settings.Settings_Options();
            settings_Options.Show();
        }

        /// <summary>
        /// Navigates - depenence of user role - through menu.
        /// </summary>
        public void CheckUserRole()
        {
            // Admin and SuperUser get the settings menu. User and any other or missing role do
            // not.
            if (StaticData.UserRole == "Admin")
            {
                mnuSettings.IsEnabled = true;
            }

            else if (StaticData.UserRole == "SuperUser")
            {
                mnuSettings.IsEnabled = true;
            }

            else if (StaticData.UserRole == "User")
            {
                mnuSettings.IsEnabled = false;
            }
            else
            {
                mnuSettings.IsEnabled = false;
            }
        }
        #endregion
        #region Keyboard MainWindow
        /// <summary>
        /// Window-wide shortcuts, each requiring Ctrl: L opens the QSO tab with a fresh selector, N
        /// starts a new QSO, and Q closes the program after the usual confirmation.
        /// </summary>
        private void MainWindow1_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            //altes hotkey "L" replaced durch STRG und L
            if (e.Key == System.Windows.Input.Key.L && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                TabListQSOs_Loaded(sender, e);
            }

            //altes hotkey "N" replaced durch STRG und N
            if (e.Key == System.Windows.Input.Key.N && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                TabQSO.Focus();
                BtnClearFields_Click(sender, e);
            }

            //altes hotkey "Q" replaced durch STRG und Q
            if (e.Key == System.Windows.Input.Key.Q && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                MnuCloseProgram_Click(sender, e);
            }
        }
        #endregion
        #region Export Data
        private void MnuDataExport_Click(object sender, RoutedEventArgs e)
        {
            Export.DataExportWindow dew = new Export.DataExportWindow();

            dew.Show();
        }
        #endregion
        #region Textbox QSO-Eingabe
        private void TxtFrequency_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
        private void TxtQSOStartDateTime_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // F2 in the start box writes the current UTC time as HH:mm:ss.
            if (e.Key == System.Windows.Input.Key.F2)
            {
                TxtQSOStartDateTime.Text = DateTime.UtcNow.ToString("HH:mm:ss");
            }
        }
        private void TxtQSOEndDateTime_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // F3 in the end box writes the current UTC time as HH:mm:ss.
            if (e.Key == System.Windows.Input.Key.F3)
            {
                TxtQSOEndDateTime.Text = DateTime.UtcNow.ToString("HH:mm:ss");
            }
        }
        private void BtnRSTsent59_Click(object sender, RoutedEventArgs e)
        {
            // Writes 599 into the sent RST box.
            TxtRSTsent.Text = "599";
        }
        private void BtnRSTrcvd59_Click(object sender, RoutedEventArgs e)
        {
            TxtRSTreceived.Text = "599";
        }
        /// <summary>
        /// Normalises the date box. Digits-only input of 4 to 8 characters is read as day, month
        /// and optional year. DDMMYY becomes 20YY-MM-DD and DDMMYYYY becomes YYYY-MM-DD, while
        /// lengths 4, 5 and 7 leave the year empty. Longer text without a dot is marked red and
        /// keeps focus. A lone '.' means today. Text that parses is rewritten in the short date
        /// format and unmarked; anything else is marked red.
        /// </summary>
        private void TxtQSODate_LostFocus(object sender, RoutedEventArgs e)
        {
            if ((TxtQSODate.Text.Contains(".") == false) && (TxtQSODate.Text.Length <= 8) && (TxtQSODate.Text.Length >= 4))
            {
                string[] qsodateStr = { TxtQSODate.Text };
                string year = string.Empty;
                string month = string.Empty;
                string day = string.Empty;

                foreach (string str in qsodateStr)
                {
                    day = str.Substring(0, 2);
                    month = str.Substring(2, 2);
                    if (TxtQSODate.Text.Length == 6)
                    {
                        year = str.Substring(4, 2);
                    }
                    else if (TxtQSODate.Text.Length == 8)

                    {
                        year = str.Substring(4, 4);
                    }
                }

                // A two-digit year is taken as 20YY.
                if (year.Length == 2)
                {
                    year = "20" + year;
                }
                TxtQSODate.Text = (year + "-" + month + "-" + day);
            }
            else if ((TxtQSODate.Text.Contains(".") == false) && (TxtQSODate.Text.Length > 8))
            {
                TxtQSODate.Background = Brushes.Red;
                TxtQSODate.Focus();
                return;
            }

            // A single dot is a shortcut for today's date.
            if (TxtQSODate.Text == ".")
            {
                TxtQSODate.Text = DateTime.Now.ToShortDateString();
                TxtQSODate.Background = System.Windows.Media.Brushes.Transparent;
            }

            if (DateTime.TryParse(TxtQSODate.Text, out DateTime result))
            {
                TxtQSODate.Text = result.ToShortDateString();
                TxtQSODate.Background = System.Windows.Media.Brushes.Transparent;
            }
            else
            {
                TxtQSODate.Background = System.Windows.Media.Brushes.Red;
            }
        }
        /// <summary>
        /// Normalises start times typed without a colon. A trailing 'h' or 'uhr' suffix (any case)
        /// and trailing spaces are trimmed. Three or five digits get a leading zero, four digits
        /// become hh:mm and six become hh:mm:ss: 930 becomes 09:30, 143005 becomes 14:30:05, and
        /// 14305 becomes 01:43:05. Text containing a colon is left as typed.
        /// </summary>
        private void TxtQSOStartDateTime_LostFocus(object sender, RoutedEventArgs e)
        {
            if (TxtQSOStartDateTime.Text.ToLower().Contains("uhr") || TxtQSOStartDateTime.Text.ToLower().Contains("h"))
            {
                TxtQSOStartDateTime.Text = TxtQSOStartDateTime.Text.TrimEnd(' ', 'U', 'H', 'R', 'u', 'h', 'r');
            }
            if (!TxtQSOStartDateTime.Text.Contains(":"))
            {
                if ((TxtQSOStartDateTime.Text.Length == 3) || (TxtQSOStartDateTime.Text.Length == 5))
                {
                    TxtQSOStartDateTime.Text = ("0" + TxtQSOStartDateTime.Text);
                }
                //Time hh:mm
                if (TxtQSOStartDateTime.Text.Length == 4)
                {
                    string[] time = { TxtQSOStartDateTime.Text };
                    string hh = string.Empty;
                    string mm = string.Empty;

                    foreach (string str in time)
                    {
                        hh = str.Substring(0, 2);
                        mm = str.Substring(2, 2);
                    }

                    // An hour above 23, or a minute or second above 59, marks the box red, sets
                    // gotDateTimeError and stops. Each part that passes clears the flag again.
                    if (int.TryParse(hh, out int resultHH))
                    {
                        if (resultHH > 23)
                        {
                            TxtQSOStartDateTime.Background = Brushes.Red;
                            gotDateTimeError = true;
                            return;
                        }
                        gotDateTimeError = false;
                    }

                    if (int.TryParse(mm, out int resultMM))
                    {
                        if (resultMM > 59)
                        {
                            TxtQSOStartDateTime.Background = Brushes.Red;
                            gotDateTimeError = true;
                            return;
                        }
                        gotDateTimeError = false;
                    }

                    TxtQSOStartDateTime.Text = hh + ":" + mm;
                }
                // Time hh:mm:ss
                if (TxtQSOStartDateTime.Text.Length == 6)
                {
                    string[] time = { TxtQSOStartDateTime.Text };
                    string hh = string.Empty;
                    string mm = string.Empty;
                    string ss = string.Empty;

                    foreach (string str in time)
                    {
                        hh = str.Substring(0, 2);
                        mm = str.Substring(2, 2);
                        ss = str.Substring(4, 2);
                    }

                    if (int.TryParse(hh, out int resultHH))
                    {
                        if (resultHH > 23)
                        {
                            TxtQSOStartDateTime.Background = Brushes.Red;
                            gotDateTimeError = true;
                            return;
                        }
                        gotDateTimeError = false;
                    }

                    if (int.TryParse(mm, out int resultMM))
                    {
                        if (resultMM > 59)
                        {
                            TxtQSOStartDateTime.Background = Brushes.Red;
                            gotDateTimeError = true;
                            return;
                        }
                        gotDateTimeError = false;
                    }

                    if (int.TryParse(ss, out int resultSS))
                    {
                        if (resultSS > 59)
                        {
                            TxtQSOStartDateTime.Background = Brushes.Red;
                            gotDateTimeError = true;
                            return;
                        }
                        gotDateTimeError = false;
                    }

                    TxtQSOStartDateTime.Text = hh + ":" + mm + ":" + ss;
                }

                // One or two characters cannot form a time, so the box is marked red and keeps
                // focus.
                if ((TxtQSOStartDateTime.Text.Length < 3) && (!string.IsNullOrEmpty(TxtQSOStartDateTime.Text)))
                {
                    TxtQSOStartDateTime.Background = Brushes.Red;
                    TxtQSOStartDateTime.Focus();
                    return;
                }

                // Clears an earlier red mark once the colon-less input has passed the checks
                // above.
                TxtQSOStartDateTime.Background = Brushes.Transparent;
            }
        }
        /// <summary>
        /// Applies the same normalisation as the start box to the end time, with the same
        /// gotDateTimeError rules.
        /// </summary>
        private void TxtQSOEndDateTime_LostFocus(object sender, RoutedEventArgs e)
        {
            if (TxtQSOEndDateTime.Text.ToLower().Contains("uhr") || TxtQSOEndDateTime.Text.ToLower().Contains("h"))
            {
                TxtQSOEndDateTime.Text = TxtQSOEndDateTime.Text.TrimEnd(' ', 'U', 'H', 'R', 'u', 'h', 'r');
            }

            if (!TxtQSOEndDateTime.Text.Contains(":"))
            {
                if ((TxtQSOEndDateTime.Text.Length == 3) || (TxtQSOEndDateTime.Text.Length == 5))
                {
                    TxtQSOEndDateTime.Text = ("0" + TxtQSOEndDateTime.Text);
                }
                //Time hh:mm
                if (TxtQSOEndDateTime.Text.Length == 4)
                {
                    string[] time = { TxtQSOEndDateTime.Text };
                    string hh = string.Empty;
                    string mm = string.Empty;

                    foreach (string str in time)
                    {
                        hh = str.Substring(0, 2);
                        mm = str.Substring(2, 2);
                    }

                    if (int.TryParse(hh, out int resultHH))
                    {
                        if (resultHH > 23)
                        {
                            TxtQSOEndDateTime.Background = Brushes.Red;
                            gotDateTimeError = true;
                            return;
                        }
                        gotDateTimeError = false;
                    }

                    if (int.TryParse(mm, out int resultMM))
                    {
                        if (resultMM > 59)
                        {
                            TxtQSOEndDateTime.Background = Brushes.Red;
                            gotDateTimeError = true;
                            return;
                        }
                        gotDateTimeError = false;
                    }

                    TxtQSOEndDateTime.Text = hh + ":" + mm;
                }
                // Time hh:mm:ss
                if (TxtQSOEndDateTime.Text.Length == 6)
                {
                    string[] time = { TxtQSOEndDateTime.Text };
                    string hh = string.Empty;
                    string mm = string.Empty;
                    string ss = string.Empty;

                    foreach (string str in time)
                    {
                        hh = str.Substring(0, 2);
                        mm = str.Substring(2, 2);
                        ss = str.Substring(4, 2);
                    }

                    if (int.TryParse(hh, out int resultHH))
                    {
                        if (resultHH > 23)
                        {
                            TxtQSOEndDateTime.Background = Brushes.Red;
                            gotDateTimeError = true;
                            return;
                        }
                        gotDateTimeError = false;
                    }

                    if (int.TryParse(mm, out int resultMM))
                    {
                        if (resultMM > 59)
                        {
                            TxtQSOEndDateTime.Background = Brushes.Red;
                            gotDateTimeError = true;
                            return;
                        }
                        gotDateTimeError = false;
                    }

                    if (int.TryParse(ss, out int resultSS))
                    {
                        if (resultSS > 59)
                        {
                            TxtQSOEndDateTime.Background = Brushes.Red;
                            gotDateTimeError = true;
                            return;
                        }
                        gotDateTimeError = false;
                    }

                    TxtQSOEndDateTime.Text = hh + ":" + mm + ":" + ss;
                }

                if ((TxtQSOEndDateTime.Text.Length < 3) && (!string.IsNullOrEmpty(TxtQSOEndDateTime.Text)))
                {
                    TxtQSOEndDateTime.Background = Brushes.Red;
                    TxtQSOEndDateTime.Focus();
                    return;
                }

                TxtQSOEndDateTime.Background = Brushes.Transparent;
            }
        }
        private void TabQSO_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            //Änderungen übernehmen
            if (isEdited && e.Key == System.Windows.Input.Key.S && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                // Ctrl+S saves the changes, but only in edit mode.
                BtnApplyChanges_Click(sender, e);
            }

            // F3 outside edit mode writes the current UTC time into the end box and saves the QSO
            // at once.
            if (!isEdited && e.Key == System.Windows.Input.Key.F3)
            {
                TxtQSOEndDateTime.Text = DateTime.UtcNow.ToString("HH:mm:ss");
                BtnAddQSO_Click(sender, e);
            }

            // Ctrl+E enters edit mode for the shown QSO, and Ctrl+Minus clears the form for a new
            // entry.
            if (!isEdited && e.Key == System.Windows.Input.Key.E && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                BtnEditSelectedQSO_Click(sender, e);
            }
            if (e.Key == System.Windows.Input.Key.OemMinus && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                BtnClearFields_Click(sender, e);
            }
            if (e.Key == System.Windows.Input.Key.F2)
            {
                TxtQSOStartDateTime.Text = DateTime.UtcNow.ToString("HH:mm:ss");
            }
        }

        private void TabListQSOs_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Ctrl+E opens the selected grid row for editing; Ctrl+V shows it in the QSO tab
            // without edit mode.
            if (e.Key == System.Windows.Input.Key.E && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                CtxQSOHandling_Click(sender, e);
            }
            if (e.Key == System.Windows.Input.Key.V && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                CtxViewQSO_Click(sender, e);
            }
        }
        private void TxtCallSign_LostFocus(object sender, RoutedEventArgs e)
        {
            // The callsign is uppercased when it contains any lowercase letter, and is then
            // checked against earlier contacts.
            if ((TxtCallSign.Text.Length > 0) && TxtCallSign.Text.Any(char.IsLower))
            {
                TxtCallSign.Text = TxtCallSign.Text.ToUpper();
            }

            CheckForPreviousQSOs(TxtCallSign.Text);
        }

        /// <summary>
        /// Lists into InfoBox every QSO in QSOCol with the same callsign, ignoring case, newest
        /// start first. Two matches give 'Found 2 QSOs in your log with &lt;call&gt;:' followed by
        /// numbered lines with start time and frequency to three decimals, so 14.2 shows as 14.200
        /// MHz. When nothing matches, the box is cleared. QSOCol is only as current as the last
        /// DB.GenerateFullQSOList call.
        /// </summary>
        private void CheckForPreviousQSOs(string qsoToCheck)
        {
            StringBuilder sb = new StringBuilder();

            bool previousQSOexists = false;
            int besuch = 0;

            //neueste zuerst auflisten.
            foreach (KeyValuePair<long, QSO> item in QSO.QSOCol.OrderByDescending(x => x.Value.Start))
            {
                if (item.Value.Call.ToUpper() == qsoToCheck.ToUpper())
                {
                    besuch++;
                    sb.AppendLine("\t" + besuch.ToString() + ". " + item.Value.Call + "  " + item.Value.Start.ToString() + "  " + item.Value.Frequency.ToString("####0.000") + " MHz");

                    previousQSOexists = true;
                }
            }

            if (previousQSOexists == true)
            {
                string pluralOrNot = string.Empty;
                // One match reads 'QSO', two or more read 'QSOs'.
                pluralOrNot = "Found " + besuch.ToString() + " QSO" + (besuch >= 2 ? "s" : "") + " in your log with " + qsoToCheck + ":\n";
                InfoBox.Text = pluralOrNot + sb.ToString();
                previousQSOexists = false;
                besuch = 0;
            }
            else
            {
                InfoBox.Clear();
            }
        }

        private void TxtRSTsent_GotFocus(object sender, RoutedEventArgs e)
        {
            TxtRSTsent.SelectAll();
        }

        private void TxtRSTreceived_GotFocus(object sender, RoutedEventArgs e)
        {
            TxtRSTreceived.SelectAll();
        }

        private void TxtLocator_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckLocator();
        }
        /// <summary>
        /// Checks a grid locator laid out as two letters, two digits, two letters and an optional
        /// pair of digits, so valid input has 6 or 8 characters. The parts are cut out by position,
        /// checked by character class and put back together by FormatLocatorString. Valid input is
        /// rewritten in normalised case; invalid input brings up a prompt to accept the rebuilt
        /// text or to correct it by hand.
        /// </summary>
        private void CheckLocator()
        {
            // The error flag starts cleared on each run; an empty box is accepted as it is.
            containsError = false;


            if (string.IsNullOrEmpty(TxtLocator.Text) == false)
            {
                string str = TxtLocator.Text;
                string p1Long = string.Empty;
                string p2Long = string.Empty;
                string p3Long = string.Empty;
                string p7Long = string.Empty;



                // Fewer than 6 characters leave all parts empty, so the suggested correction is an
                // empty string.
                if ((str.Length > 0) && (str.Length < 6))
                {
                    containsError = true;
                }
                else if (str.Length == 6)
                {
                    containsError = false;
                    //if all good:
                    p1Long = str.Substring(str.Length - str.Length, 2);
                    // str.Length - str.Length is 0, so these cuts take characters 1-2, 3-4 and
                    // 5-6; ab12cd gives ab, 12 and cd.
                    var pX = str.Substring(str.Length - str.Length, 4);
                    p2Long = pX.Substring(pX.Length - 2, 2);
                    var pY = str.Substring(str.Length - str.Length, 6);
                    p3Long = pY.Substring(pY.Length - 2, 2);
                }
                else if (str.Length == 7)
                {
                    // Seven characters always count as an error. The last character is taken alone
                    // as the fourth part (start 6, length 1); it fails the two-digit rule and is
                    // dropped, so ab12cd3 is offered as AB12cd.
                    containsError = true;
                    //if all good:
                    p1Long = str.Substring(str.Length - str.Length, 2);
                    var pX = str.Substring(str.Length - str.Length, 4);
                    p2Long = pX.Substring(pX.Length - 2, 2);
                    var pY = str.Substring(str.Length - str.Length, 6);
                    p3Long = pY.Substring(pY.Length - 2, 2);
                    p7Long = str.Substring(str.Length - (8 - str.Length), (8 - str.Length));
                }
                else if (str.Length == 8)
                {
                    // Eight characters add the seventh and eighth characters as the fourth part;
                    // ab12cd34 gives 34.
                    containsError = false;
                    //if all good:
                    p1Long = str.Substring(str.Length - str.Length, 2);
                    var pX = str.Substring(str.Length - str.Length, 4);
                    p2Long = pX.Substring(pX.Length - 2, 2);
                    var pY = str.Substring(str.Length - str.Length, 6);
                    p3Long = pY.Substring(pY.Length - 2, 2);
                    var pZ = str.Substring(str.Length - str.Length, 8);
                    p7Long = pZ.Substring(pZ.Length - 2, 2);
                }
                else if (str.Length > 8)
                {
                    // More than 8 characters leave all parts empty, so the suggestion is empty.
                    containsError = true;
                }

                // The first pair has to be letters and the second pair digits; an empty part also
                // counts as an error.
                if (!string.IsNullOrEmpty(p1Long) && p1Long.ToCharArray().All(c => char.IsLetter(c)))
                {
                    //NOP
                }
                else
                {
                    containsError = true;
                }

                if (!string.IsNullOrEmpty(p2Long) && p2Long.ToCharArray().All(c => char.IsDigit(c)))
                {
                    //NOP
                }
                else
                {
                    containsError = true;
                }

                // A third pair made only of letters passes this check.
                if (!string.IsNullOrEmpty(p3Long) && p3Long.ToCharArray().All(c => char.IsLetter(c)))
                {
                    //NOP
                }
                else if (!string.IsNullOrEmpty(p3Long) && p3Long.ToCharArray().Any(c => char.IsDigit(c)))
                {
                    if (p3Long.Length == 2)
                    {
                        //NOP
                    }
                    else
                    {
                        containsError = true;
                        p3Long = string.Empty;
                    }
                }

                // The optional fourth pair has to be exactly two digits. Anything else sets the
                // error and drops the part from the suggestion.
                if (!string.IsNullOrEmpty(p7Long) && p7Long.ToCharArray().All(c => char.IsDigit(c)))
                {
                    if (p7Long.Length == 2)
                    {
                        //NOP
                    }
                    else
                    {
                        containsError = true;
                        p7Long = string.Empty;
                    }
                }
                else if (!string.IsNullOrEmpty(p7Long) && p7Long.ToCharArray().Any(c => char.IsLetter(c)))
                {
                    containsError = true;
                    p7Long = string.Empty;
                }

                // The rebuilt suggestion; ab12cd34 becomes AB12cd34.
                string newLocator = FormatLocatorString(p1Long, p2Long, p3Long, p7Long);

                // The prompt appears only while skipCheck is false. Declining sets skipCheck,
                // which suppresses further prompts and makes TxtState_GotFocus send focus back to
                // the locator box. Accepting the suggestion, or entering a valid locator, resets
                // it.
                if (containsError && (skipCheck == false))
                {
                    if (System.Windows.MessageBox.Show("Locator format invalid: " + str + "\n\n 'Yes' will autocorret to " + newLocator + ".\n\nOr press 'no' for manual correction.", "Locator", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        TxtLocator.Text = newLocator;
                        skipCheck = false;
                        return;
                    }
                    else
                    {
                        skipCheck = true;
                        return;
                    }
                }
                else if (!containsError && (str.Length > 0) && TxtLocator.Text.Length <= 8)
                {
                    // A valid locator is rewritten in normalised case.
                    TxtLocator.Text = newLocator;
                    skipCheck = false;
                }
            }

        }

        /// <summary>
        /// Concatenates the parts with the first pair in upper case and the third in lower case;
        /// ab, 12, CD, 34 gives AB12cd34.
        /// </summary>
        private string FormatLocatorString(string pos1and2, string pos3and4, string pos5and6, string pos7and8)
        {
            string newString = pos1and2.ToUpper() + pos3and4 + pos5and6.ToLower() + pos7and8;

            return newString;
        }

        private void TxtState_GotFocus(object sender, RoutedEventArgs e)
        {
            // Returns focus to the locator box while a declined correction is pending.
            if (skipCheck == true)
            {
                TxtLocator.Focus();
            }
        }

        /// <summary>
        /// Returns the input string with the first character converted to uppercase
        /// </summary>
        public string FirstCharToUpper(string input)
        {
            // The input must not be empty, because First() throws on an empty string; callers
            // check for empty text first. For example, abc becomes Abc, and the rest of the text
            // is kept as typed.
            return input.First().ToString().ToUpper() + input.Substring(1);
        }

        private void TxtName_LostFocus(object sender, RoutedEventArgs e)
        {
            // An empty box is left as it is, because FirstCharToUpper cannot take empty input.
            if (string.IsNullOrEmpty(TxtName.Text))
            {
                //NOP
            }
            else
            {
                TxtName.Text = FirstCharToUpper(TxtName.Text);
            }

        }

        private void TxtQTH_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(TxtQTH.Text))
            {
                //NOP
            }
            else
            {
                TxtQTH.Text = FirstCharToUpper(TxtQTH.Text);
            }
        }
        private void TxtQSLvia_LostFocus(object sender, RoutedEventArgs e)
        {
            // QSL via and QSL manager entries are uppercased like callsigns.
            if ((TxtQSLvia.Text.Length > 0) && TxtQSLvia.Text.Any(char.IsLower))
            {
                TxtQSLvia.Text = TxtQSLvia.Text.ToUpper();
            }
        }
        private void TxtQSLmanager_LostFocus(object sender, RoutedEventArgs e)
        {
            if ((TxtQSLmanager.Text.Length > 0) && TxtQSLmanager.Text.Any(char.IsLower))
            {
                TxtQSLmanager.Text = TxtQSLmanager.Text.ToUpper();
            }
        }
        private void TxtFrequency_LostFocus(object sender, RoutedEventArgs e)
        {
            FindBandByFrequency();
        }

        /// <summary>
        /// Selects the band whose start/end range contains the typed frequency, bounds included,
        /// and matches combo entries by name prefix. When several bands or entries match, the last
        /// one found wins. Text that does not parse leaves the combo unchanged. Exceptions are
        /// reported under reference #QSO001 and logged.
        /// </summary>
        private void FindBandByFrequency()
        {
            if (double.TryParse(TxtFrequency.Text, out double resultFrqToDouble))
            {
                foreach (KeyValuePair<long, Band> item in BandHandler.BandCol)
                {
                    if (item.Value.BandStartFreq <= resultFrqToDouble && item.Value.BandEndFreq >= resultFrqToDouble)
                    {
                        try
                        {
                            for (int i = 0; i < CmbBand.Items.Count; i++)
                            {
                                if (CmbBand.Items.GetItemAt(i).ToString().StartsWith(item.Value.BandName))
                                {
                                    CmbBand.SelectedIndex = i;
                                    autoBandSet = true;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            string refNo = "#QSO001";
                            string str = MethodBase.GetCurrentMethod()?.ToString() + " (" + refNo + "): " + ex.Message.ToString();
                            string longStr = MethodBase.GetCurrentMethod()?.ToString() + " (" + refNo + "): " + ex.ToString();
                            MessageBox.Show(StaticData.errorMessagePleaseContactSupport + refNo, "Error" + refNo, MessageBoxButton.OK, MessageBoxImage.Error);
                            Log.Write(Log.Level.Error, str, longStr);
                        }
                    }
                }
            }

        }

        #endregion
        #region Settings HAM
        private void MnuSettingsHAM_Click(object sender, RoutedEventArgs e)
        {
            Settings.Settings_HAM sHAM = new Settings.Settings_HAM();

            sHAM.Show();
        }
        #endregion
        #region TabQSO loaded
        private void TabQSO_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies the preset band and mode when the QSO tab is loaded.
            SelectPresetBand();
            SelectPresetMode();
        }
        #endregion
        #region BtnHam
        /// <summary>
        /// Looks up the callsign on HamQTH and copies the returned fields into the form. Without
        /// stored credentials it only shows a hint and returns. While the lookup runs, the button
        /// reads 'working...' and is disabled; both are restored at the end.
        /// </summary>
        private void BtnHamQTH_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(StaticData.hamQTHuser) || string.IsNullOrEmpty(StaticData.hamQTHpw.ToString()))
            {
                System.Windows.MessageBox.Show("Please enter user credentials for HamQTH in menu\n'Settings / HamRadio / HamQTH settings'.", "Missing HamQTH credentials!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            StbInfo2.Content = string.Empty;
            string ButtonText = BtnHamQTH.Content.ToString();
            BtnHamQTH.Content = "working...";
            BtnHamQTH.IsEnabled = false;
            StbUser.Content = StbUser.Content + " - getting HamQTH Infos....";
            if (!string.IsNullOrEmpty(StaticData.hamQTHuser) && !string.IsNullOrEmpty(StaticData.hamQTHpw))
            {
                // A session ID is requested first if none is held yet.
                if (string.IsNullOrEmpty(StaticData.hamQTHsessionID))
                {
                    HamQTH.GetSessionID(StaticData.hamQTHuser, StaticData.hamQTHpw);
                }


                HamQTH.CallSearch(StaticData.hamQTHsessionID, TxtCallSign.Text, StaticData.hamQTHuser, StaticData.hamQTHpw);


                // HamQTHdata keys are mapped to form fields and unknown keys are ignored. The
                // 'Error' key reports that the call was not found.
                foreach (KeyValuePair<string, string> item in HamQTH.HamQTHdata)
                {
                    switch (item.Key)
                    {
                        case "adr_name":
                            TxtName.Text = item.Value;
                            break;
                        case "qth":
                            TxtQTH.Text = item.Value;
                            break;
                        case "grid":
                            TxtLocator.Text = item.Value;
                            break;
                        case "dok":
                            TxtDOK.Text = item.Value;
                            break;
                        case "country":
                            // Selects the last country entry whose 'prefix - entity' text contains
                            // the returned country name.
                            foreach (var item2 in CmbCountry.Items)
                            {
                                if (item2.ToString().Contains(item.Value))
                                {
                                    CmbCountry.SelectedItem = item2;
                                }
                            }

                            break;
                        case "cq":
                            TxtCQ.Text = item.Value;
                            break;
                        case "itu":
                            TxtITU.Text = item.Value;
                            break;
                        case "district":
                            TxtDistrikt.Text = item.Value;
                            break;
                        case "Error":
                            StbInfo2.Content = "Call not found on HamQTH.";
                            break;
                    }

                }
            }

            if (string.IsNullOrEmpty(StaticData.hamQTHuser) || string.IsNullOrEmpty(StaticData.hamQTHpw))
            {
                HamQTH.DXCC_Search(TxtCallSign.Text);
            }

            BtnHamQTH.Content = ButtonText;
            BtnHamQTH.IsEnabled = true;
            // Restores the normal user text after the temporary progress suffix.
            StbUser.Content = "\tUser: " + StaticData.UserName;
        }
        #endregion
        #region ADIF import
        /// <summary>
        /// Imports an ADIF file chosen through Settings.FileSelector.GetFile. Each record's text is
        /// split into '&lt;NAME:len&gt;value' tokens, and their values fill one QSO. At the EOR
        /// token the QSO is saved if it has a callsign, and a fresh QSO is started. Afterwards the
        /// elapsed time and the count are shown, the lists are regenerated and the grid is
        /// refreshed.
        /// </summary>
        private async void mnuImportADIF_Click(object sender, RoutedEventArgs e)
        {
            bool hasTimeOff = false;
            System.Diagnostics.Stopwatch elapsedTime = new System.Diagnostics.Stopwatch();

            importedADIFCounter = 0;
            Log.Write(Log.Level.Application, "ADIF import file selector opened");
            try
            {
                // If picking or reading the file fails, the import ends with a message.
                adifImport = new ADIF(Settings.FileSelector.GetFile());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error in ADIF import");
                return;
            }
            Log.Write(Log.Level.Application, "ADIF import file read.");
            elapsedTime.Start();

            string[] tokenHead = null;
            Dictionary<string, string> qsoParts = new Dictionary<string, string>();
            Log.Write(Log.Level.Application, "ADIF import starts.");

            // One QSO object collects the fields of the current record and is replaced after each
            // end-of-record token.
            QSO adifQSO = new QSO();
            importedNumberOfADIFqsos = adifImport.TheQSOs.Count;
            foreach (ADIFQSO items in adifImport.TheQSOs)
            {
                // Splitting on '<' turns '<BAND:3>20m<EOR>' into '', 'BAND:3>20m' and 'EOR>'. The
                // empty first piece yields no value and is skipped.
                string[] splittedToken = items.ToString()?.Split('<') ?? Array.Empty<string>();
                string qsoDate = string.Empty;
                string time_on = string.Empty;
                string time_off = string.Empty;
                for (int i = 0; i < splittedToken.Length; i++)
                {
                    // A token is treated as a field unless its upper-case text contains 'EOR>';
                    // the end-of-record token triggers the save in the else branch.
                    if (!splittedToken[i].ToString().ToUpper().Contains("EOR>"))
                    {
                        StbInfo2.Content = "Importing QSO " + importedADIFCounter.ToString() + "from ADIF file.";
                        // Splitting 'BAND:3>20m' on '>' gives the tag part and the value. The tag
                        // part is split on ':' to get the field name BAND, and the value is
                        // recorded under that name and applied in the switch.
                        string[] qsokeysAndValues = splittedToken[i].ToString().Split('>');
                        for (int j = 0; j < qsokeysAndValues.Length; j++)
                        {
                            if ((j == 0) && (qsokeysAndValues[j] != null) && qsokeysAndValues[j].ToString().Contains(":"))
                            {
                                tokenHead = qsokeysAndValues[0].ToString().Split(':');
                            }
                            if (j == 1)
                            {
                                // qsoParts collects the current record's fields by name and is
                                // emptied after each ADIF item.
                                qsoParts.Add(tokenHead[0].ToString(), qsokeysAndValues[j].ToString());

                                switch (tokenHead[0])
                                {
                                    // QSO_DATE arrives as yyyyMMdd and is kept as dd.MM.yyyy text
                                    // for the time fields. Created gets that day at midnight.
                                    case "QSO_DATE":
                                        DateTime parsedQsoDate = DateTime.ParseExact(qsokeysAndValues[j].ToString(), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                                        string qsoDateFromHam = parsedQsoDate.ToString("dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture);
                                        qsoDate = qsoDateFromHam.ToString();
                                        if (DateTime.TryParseExact(qsoDateFromHam, "dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime tempQsoDate))
                                        {
                                            adifQSO.Created = tempQsoDate;
                                        }
                                        break;
                                    // Only the first four characters of the time are used, so
                                    // HHMMSS loses its seconds; 1430 gives that day at 14:30.
                                    // Because the time is joined with qsoDate, it only parses when
                                    // QSO_DATE came earlier in the same record.
                                    case "TIME_ON":
                                        time_on = qsokeysAndValues[j];
                                        if (DateTime.TryParseExact(qsoDate + " " + time_on.Substring(0, 2) + ":" + time_on.Substring(2, 2), "dd.MM.yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime tempDateTime))
                                        {
                                            adifQSO.Start = tempDateTime;
                                        }
                                        break;
                                    // A TIME_OFF field marks the record as having an end time.
                                    // Without one, the end is saved equal to the start.
                                    case "TIME_OFF":
                                        hasTimeOff = true;
                                        time_off = qsokeysAndValues[j];
                                        if (DateTime.TryParseExact(qsoDate + " " + time_off.Substring(0, 2) + ":" + time_off.Substring(2, 2), "dd.MM.yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime tempDateTime2))
                                        {
                                            adifQSO.End = tempDateTime2;
                                        }
                                        break;
                                    case "CALL":
                                        adifQSO.Call = qsokeysAndValues[j];
                                        break;
                                    case "MODE":
                                        adifQSO.Mode = qsokeysAndValues[j];
                                        break;
                                    // FREQ is parsed with the invariant culture, which matches
                                    // ADIF's point decimal separator.
                                    case "FREQ":
                                        if (double.TryParse(qsokeysAndValues[j], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double adifQSOfreq))
                                        {
                                            adifQSO.Frequency = adifQSOfreq;
                                        }
                                        break;
                                    case "BAND":
                                        adifQSO.Band = qsokeysAndValues[j];
                                        break;
                                    case "RST_SENT":
                                        adifQSO.RST_sent = qsokeysAndValues[j];
                                        break;
                                    case "RST_RCVD":
                                        adifQSO.RST_received = qsokeysAndValues[j];
                                        break;
                                    case "NAME":
                                        adifQSO.Name = qsokeysAndValues[j];
                                        break;
                                    case "QTH":
                                        adifQSO.QTH = qsokeysAndValues[j];
                                        break;
                                    case "GRIDSQUARE":
                                        adifQSO.Locator = qsokeysAndValues[j];
                                        break;
                                    // The DOK is uppercased, and its first character alone is
                                    // stored as the district.
                                    case "DARC_DOK":
                                        adifQSO.DOK = qsokeysAndValues[j].ToUpper();
                                        adifQSO.Distrikt = qsokeysAndValues[j].Remove(1).ToUpper();
                                        break;
                                    case "COUNTRY":
                                        adifQSO.Country = qsokeysAndValues[j];
                                        break;
                                    // Zones are taken only when they parse as whole numbers.
                                    case "ITUZ":
                                        if (int.TryParse(qsokeysAndValues[j], out int resultItuAdif))
                                        {
                                            adifQSO.ITU = resultItuAdif;
                                        }
                                        break;
                                    case "CQZ":
                                        if (int.TryParse(qsokeysAndValues[j], out int resultCqAdif))
                                        {
                                            adifQSO.CQ = resultCqAdif;
                                        }
                                        break;
                                    case "SOTA_REF":
                                        adifQSO.SOTA = qsokeysAndValues[j];
                                        break;
                                    case "IOTA":
                                        adifQSO.IOTA = qsokeysAndValues[j];
                                        break;
                                    case "COMMENT":
                                        adifQSO.Comment = qsokeysAndValues[j];
                                        break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Records without a callsign are neither saved nor counted.
                        if (!string.IsNullOrEmpty(adifQSO.Call))
                        {
                            importedADIFCounter++;

                            // The insert dictionaries are refilled for each record. QSOCreatedBy
                            // marks the row as coming from the import, and QSOModified gets the
                            // import time.
                            DB.DataInsertStrings.Clear();
                            DB.DataInsertDoubles.Clear();
                            DB.DataInsertIntegers.Clear();
                            DB.DataInsertLongs.Clear();

                            DB.DataInsertStrings.Add("QSOCreated", adifQSO.Created.ToString("yyyy-MM-dd HH:mm:ss"));
                            DB.DataInsertStrings.Add("QSOModified", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                            DB.DataInsertStrings.Add("QSOCreatedBy", "ADIF Import");
                            DB.DataInsertStrings.Add("QSOStart", adifQSO.Start.ToString("yyyy-MM-dd HH:mm:ss"));
                            if (hasTimeOff)
                            {
                                DB.DataInsertStrings.Add("QSOEnd", adifQSO.End.ToString("yyyy-MM-dd HH:mm:ss"));
                            }
                            else if (!hasTimeOff)
                            {
                                DB.DataInsertStrings.Add("QSOEnd", adifQSO.Start.ToString("yyyy-MM-dd HH:mm:ss"));
                            }

                            DB.DataInsertStrings.Add("QSOBand", adifQSO.Band);
                            DB.DataInsertStrings.Add("QSOMode", adifQSO.Mode);
                            DB.DataInsertStrings.Add("QSOCall", adifQSO.Call);
                            DB.DataInsertStrings.Add("QSOName", adifQSO.Name);
                            DB.DataInsertStrings.Add("QSO_RST_Sent", adifQSO.RST_sent);
                            DB.DataInsertStrings.Add("QSO_RST_Received", adifQSO.RST_received);
                            DB.DataInsertStrings.Add("QSO_DOK", adifQSO.DOK);
                            DB.DataInsertStrings.Add("QSO_Distr", adifQSO.Distrikt);
                            DB.DataInsertStrings.Add("QSO_Locator", adifQSO.Locator);
                            DB.DataInsertStrings.Add("QSOState", adifQSO.State);
                            DB.DataInsertStrings.Add("QSO_QTH", adifQSO.QTH);
                            DB.DataInsertStrings.Add("QSOCountry", adifQSO.Country);
                            DB.DataInsertStrings.Add("QSO_Comment", adifQSO.Comment);
                            DB.DataInsertStrings.Add("QSO_IOTA", adifQSO.IOTA);
                            DB.DataInsertStrings.Add("QSO_SOTA", adifQSO.SOTA);
                            DB.DataInsertIntegers.Add("QSO_CQ", adifQSO.CQ);
                            DB.DataInsertIntegers.Add("QSO_ITU", adifQSO.ITU);
                            DB.DataInsertDoubles.Add("QSOfrequency", adifQSO.Frequency);
                            // Awaited, so each record is inserted and the short delay has passed
                            // before the next token is processed.
                            await SaveImportedADIFqsosToDatabase();
                        }
                        // A fresh QSO is started whether or not the previous record was saved.
                        adifQSO = new QSO();
                    }
                }
                // hasTimeOff is reset per item of TheQSOs, so a TIME_OFF from one item does not
                // carry over to the next.
                hasTimeOff = false;
                qsoParts.Clear();
            }

            elapsedTime.Stop();
            TimeSpan ts = elapsedTime.Elapsed;
            // The elapsed time shows only its minute and second components, so 75 seconds gives
            // 01:15 min. and whole hours are not shown.
            string elapsedTimeStr = String.Format("{0:00}:{1:00} min.", ts.Minutes, ts.Seconds);

            StbInfo2.Content = importedADIFCounter.ToString() + " QSOs imported from ADIF file in " + elapsedTimeStr;
            // Here gotError reflects only the last insert of the import.
            if (!gotError)
            {
                Log.Write(Log.Level.Application, "ADIF Import completed. Imported " + importedADIFCounter.ToString() + " QSOs from ADIF file");
            }

            // The counter is reset, and the lists and the grid reload so that the imported QSOs
            // appear.
            importedADIFCounter = 0;
            DB.GenerateQSOshortList();
            DB.GenerateFullQSOList();
            LoadQSOList();
            BtnRefreshList_Click(sender, e);
        }
        private void importADIFtoQSO()
        {
        }
        /// <summary>
        /// Builds the column and value lists from the DB insert dictionaries the same way
        /// BtnAddQSO_Click does, and inserts one QSO row. It then awaits a 51 ms delay, which
        /// returns control to the dispatcher between records so the window can process pending work
        /// such as status updates.
        /// </summary>
        private async Task SaveImportedADIFqsosToDatabase()
        {
            string keys = string.Empty;
            string values = string.Empty;

            // Called on the UI thread, Dispatcher.Invoke runs the status update directly.
            StbInfo2.Dispatcher.Invoke(new System.Action(() => StbInfo2.Content = $"Importing QSO no. {importedADIFCounter} from ADIF file."));
            foreach (KeyValuePair<string, string> item in DB.DataInsertStrings)
            {
                string value2 = string.Empty;


                if (string.IsNullOrEmpty(keys))
                {
                    keys = item.Key;

                    // Apostrophes in imported text are replaced by an acute accent ´ before
                    // escaping, so imported values are stored without apostrophes; it's becomes
                    // it´s.
                    if (item.Value != null && item.Value.ToString().Contains("'"))
                    {

                        value2 = item.Value.ToString().Replace("'", "´");
                    }
                    else
                    {
                        value2 = item.Value;
                    }
                    values = "'" + EscapeSql(value2) + "'";
                }
                else
                {
                    keys = keys + ", " + item.Key;
                    if (item.Value != null && item.Value.ToString().Contains("'"))
                    {
                        value2 = item.Value.ToString().Replace("'", "´");
                    }
                    else
                    {
                        value2 = item.Value;
                    }

                    values = values + ", '" + EscapeSql(value2) + "'";
                }
            }

            // Numbers and booleans are appended exactly as in BtnAddQSO_Click, including the en-US
            // frequency format.
            foreach (KeyValuePair<string, double> item in DB.DataInsertDoubles)
            {
                if (string.IsNullOrEmpty(keys))
                {
                    keys = item.Key;
                    values = item.Value.ToString("####0.0####", CultureInfo.CreateSpecificCulture("en-US"));
                }
                else
                {
                    keys = keys + ", " + item.Key;
                    values = values + ", " + item.Value.ToString("####0.0####", CultureInfo.CreateSpecificCulture("en-US"));
                }
            }

            foreach (KeyValuePair<string, int> item in DB.DataInsertIntegers)
            {
                if (string.IsNullOrEmpty(keys))
                {
                    keys = item.Key;
                    values = item.Value.ToString();
                }
                else
                {
                    keys = keys + ", " + item.Key;
                    values = values + ", " + item.Value.ToString();
                }
            }
            foreach (KeyValuePair<string, long> item in DB.DataInsertLongs)
            {
                if (string.IsNullOrEmpty(keys))
                {
                    keys = item.Key;
                    values = item.Value.ToString();
                }
                else
                {
                    keys = keys + ", " + item.Key;
                    values = values + ", " + item.Value.ToString();
                }
            }

            foreach (KeyValuePair<string, bool> item in DB.DataInsertBool)
            {
                if (string.IsNullOrEmpty(keys))
                {
                    keys = item.Key;
                    values = item.Value.ToString();
                }
                else
                {
                    keys = keys + ", " + item.Key;
                    values = values + ", " + item.Value.ToString();
                }
            }
            gotError = false;
            // gotError is reset before each insert, so the caller sees the outcome of the latest
            // one.
            DB.DataInsert("QSO", keys, values);
            await Task.Delay(51);
        }

        #endregion
        #region Delete selected QSO/s
        /// <summary>
        /// Deletes the selected grid rows after a confirmation. IDs are read from the first
        /// column's cell text. For 1 to 10 rows, the question lists each call with its ID from
        /// QSOCol; otherwise it gives only the count. Each ID is deleted separately, the deletion
        /// is logged with the listed text and the confirmation time, and the grid is refreshed.
        /// </summary>
        private void CtxDeleteQSO_Click(object sender, RoutedEventArgs e)
        {
            var dg = GrdListGridView;
            List<string> selectedQSOs = new List<string>();
            string deleteLog = string.Empty;
            if (GrdListGridView != null)
            {
                try
                {
                    foreach (var item in dg.SelectedItems)
                    {
                        if (dg.Columns[0].GetCellContent(item) != null)
                        {
                            DataGridCell cell = dg.Columns[0].GetCellContent(item).Parent as DataGridCell;
                            selectedQSOs.Add(((TextBlock)cell.Content).Text);
                        }
                    }


                    StringBuilder deleteStringBuilder = new StringBuilder();

                    // Up to 10 rows are listed by call. Zero or more than 10 rows are given as a
                    // count, so 25 gives '25 QSOs will be deleted.'
                    if ((selectedQSOs.Count < 11) && (selectedQSOs.Count > 0))
                    {
                        deleteStringBuilder.AppendLine("Following QSOs will be deleted:\n");
                        foreach (string item in selectedQSOs)
                        {
                            foreach (KeyValuePair<long, QSO> item2 in QSO.QSOCol)
                            {
                                if (item2.Value.DbId.ToString() == item)
                                {
                                    deleteStringBuilder.AppendLine(item2.Value.Call + " with ID " + item2.Value.DbId);
                                }
                            }
                        }
                    }
                    else
                    {
                        deleteStringBuilder.AppendLine(selectedQSOs.Count.ToString() + " QSOs will be deleted.");
                    }
                    // The log text is taken before the question is appended, so the log records
                    // what was listed but not the prompt.
                    deleteLog = deleteStringBuilder.ToString();
                    deleteStringBuilder.AppendLine("\n Are you sure?");

                    if (System.Windows.Forms.MessageBox.Show(deleteStringBuilder.ToString(), "Are you sure?", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.No)
                    {
                        Log.Write(Log.Level.Application, "QSO deletion aborted.");
                        return;
                    }

                    deleteLog += "\n" + DateTime.Now.ToString() + ": delete confirmed.";

                    foreach (string item in selectedQSOs)
                    {
                        // Each selected ID is deleted in its own call.
                        DB.DataDelete("QSO", "ID=" + item.ToString());
                    }

                    // Zero or one row gives ' QSO deleted'; two or more give ' QSOs deleted.'
                    StbInfo2.Content = selectedQSOs.Count.ToString() + (selectedQSOs.Count < 2 ? " QSO deleted" : " QSOs deleted.");
                    Log.Write(Log.Level.Application, "QSO(s) deleted.", deleteLog);


                    BtnRefreshList_Click(sender, e);
                }
                catch (Exception ex)
                {
                    Log.Write(Log.Level.Error, MethodBase.GetCurrentMethod()?.ToString() + ": " + ex.Message, ex.ToString());
                    MessageBox.Show(MethodBase.GetCurrentMethod()?.ToString() + ": " + ex.Message + "\n\nFor more details see log.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    Export.DataExport.ClearXmlList();
                }
            }
            else
            {
                MessageBox.Show("no items selected");
            }
        }

        /// <summary>
        /// Deletes the QSO shown in the QSO tab after a confirmation, identified by
        /// selectedQSOidInQSOWindow from the last selection.
        /// </summary>
        private void BtnDeleteQSO_Click(object sender, RoutedEventArgs e)
        {
            string deleteLog = string.Empty;


            try
            {

                if (System.Windows.Forms.MessageBox.Show("This QSO will be permanently deleted.\nThis cannot be undone!", "Are you sure?", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.No)
                {
                    Log.Write(Log.Level.Application, "QSO deletion aborted.");
                    return;
                }

                deleteLog += "\n" + DateTime.Now.ToString() + ": delete confirmed.";

                DB.DataDelete("QSO", "ID=" + selectedQSOidInQSOWindow.ToString());
                // The form is cleared before the selector is rebuilt, so the deleted QSO does not
                // stay on screen.
                BtnClearFields_Click(sender, e);
                Log.Write(Log.Level.Application, "QSO(s) deleted.", deleteLog);
                LoadQSOList();

                BtnRefreshList_Click(sender, e);

                StbInfo.Content = "\tQSO deleted.";
            }
            catch (Exception ex)
            {
                Log.Write(Log.Level.Error, MethodBase.GetCurrentMethod()?.ToString() + ": " + ex.Message, ex.ToString());
                MessageBox.Show(MethodBase.GetCurrentMethod()?.ToString() + ": " + ex.Message + "\n\nFor more details see log.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                Export.DataExport.ClearXmlList();
            }
        }
        #endregion
        #region Show selected QSO
        /// <summary>
        /// Shows the selected grid row in the QSO tab without entering edit mode. The row's ID
        /// becomes selectedQSO, and LoadQSOList selects the matching entry, which fills the form
        /// read-only.
        /// </summary>
        private void CtxViewQSO_Click(object sender, RoutedEventArgs e)
        {
            DataGridCell cell = GrdListGridView.Columns[0].GetCellContent(GrdListGridView.SelectedItem)?.Parent as DataGridCell;

            // Nothing happens when the row's cell content is null.
            if (GrdListGridView.Columns[0].GetCellContent(GrdListGridView.SelectedItem) != null)
            {
                selectedQSO = ((TextBlock)cell.Content).Text;
                LoadQSOList();
            }
        }
        #endregion
        #region prev/next
        private void BtnPreviousQSO_Click(object sender, RoutedEventArgs e)
        {
            // Wraps around: from the first entry, or with nothing selected, it jumps to the last
            // entry, so with 5 entries index 0 goes to 4.
            if (CmbSelectQSO.SelectedIndex == -1 || CmbSelectQSO.SelectedIndex == 0)
            {
                CmbSelectQSO.SelectedIndex = CmbSelectQSO.Items.Count - 1;
            }
            else
            {
                CmbSelectQSO.SelectedIndex--;
            }
        }

        private void BtnNextQSO_Click(object sender, RoutedEventArgs e)
        {
            // From the last entry it wraps to the first.
            if (CmbSelectQSO.SelectedIndex == CmbSelectQSO.Items.Count - 1)
            {
                CmbSelectQSO.SelectedIndex = 0;
            }
            else
            {
                CmbSelectQSO.SelectedIndex++;
            }
        }
        #endregion
        #region websites
        private void MnuWebRX_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the web receiver address configured in StaticData and logs it; exceptions
                // are shown in a message box.
                Process.Start(StaticData.WebRXurl);
                Log.Write(Log.Level.Application, "WebRX/WebSDR opened.", "URL: " + StaticData.WebRXurl);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message.ToString(), "Error", MessageBoxButton.OK);
            }
        }
        private void MnuAPRSportal_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the APRS portal address configured in StaticData and logs it.
                Process.Start(StaticData.APRSportal);
                Log.Write(Log.Level.Application, "APRS portal opened.", "URL: " + StaticData.APRSportal);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message.ToString(), "Error", MessageBoxButton.OK);
            }
        }
        private void MnuQRZcom_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This menu item and the ones below each pass a fixed web address to
                // Process.Start, log it, and show any exception in a message box.
                Process.Start("https://www.qrz.com/");
                Log.Write(Log.Level.Application, "QRZ.com opened.", "URL: " + "https://www.qrz.com/");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message.ToString(), "Error", MessageBoxButton.OK);
            }
        }
        private void MnuHamQTHcom_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("https://www.hamqth.com/");
                Log.Write(Log.Level.Application, "HamQTH.com opened.", "URL: " + "https://www.hamqth.com/");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message.ToString(), "Error", MessageBoxButton.OK);
            }
        }
        private void MnuEqslCC_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("https://eqsl.cc");
                Log.Write(Log.Level.Application, "eQSL.cc portal opened.", "URL: " + "https://eqsl.cc");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message.ToString(), "Error", MessageBoxButton.OK);
            }
        }
        private void MnuARRLorg_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("https://www.arrl.org/");
                Log.Write(Log.Level.Application, "ARRL.org portal opened.", "URL: " + "https://www.arrl.org/");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message.ToString(), "Error", MessageBoxButton.OK);
            }
        }
        #endregion
        #region DXCC Extended Menu
        /// <summary>
        /// Downloads, processes and stores DXCC data in that order, reporting each step in the
        /// status bar. It then flags the country list as changed so TabQSO_GotFocus reloads it the
        /// next time the QSO tab gains focus.
        /// </summary>
        private async void MnuDXCCUpdate_Click(object sender, RoutedEventArgs e)
        {
            StbInfo2.Content = "Getting DXCC data from WWW...";
            await GetDXCCdata.FromWWW(StaticData.GetDXCCinfoFrom);
            StbInfo2.Content = "Processing new DXCC data...";
            await GetDXCCdata.ProcessDXCCrawData();
            StbInfo2.Content = "Updating DXCC database...";
            GetDXCCdata.updateDXCCdatabase();
            StaticData.dxccSettingsChanged = true;
            StbInfo2.Content = "DXCC update finished.";
        }


        #endregion
        #region DARC DOK
        private void TxtDOK_LostFocus(object sender, RoutedEventArgs e)
        {
            // DOK and district are uppercased when their boxes lose focus.
            TxtDOK.Text = TxtDOK.Text.ToUpper();
        }

        private void TxtDistrikt_LostFocus(object sender, RoutedEventArgs e)
        {
            TxtDistrikt.Text = TxtDistrikt.Text.ToUpper();
        }
        #endregion
        #region DXCC zones
        /// <summary>
        /// Keeps CQ at no more than two characters that parse as an integer. Whenever the text does
        /// not parse or reaches three characters, the last character is removed: typing 123 leaves
        /// 12, and 4x leaves 4. The removal raises this handler again, so the check repeats until
        /// the text passes, and the caret is moved to the end.
        /// </summary>
        private void TxtCQ_TextChanged(object sender, TextChangedEventArgs e)
        {
            if ((!int.TryParse(TxtCQ.Text, out _) && TxtCQ.Text.Length > 0) || TxtCQ.Text.Length >= 3)
            {
                TxtCQ.Text = TxtCQ.Text.Remove(TxtCQ.Text.Length - 1, 1);
                TxtCQ.Select(TxtCQ.Text.Length, 0);
            }
        }
        private void TxtITU_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Applies the same two-character integer rule to the ITU zone.
            if ((!int.TryParse(TxtITU.Text, out _) && TxtITU.Text.Length > 0) || TxtITU.Text.Length >= 3)
            {
                TxtITU.Text = TxtITU.Text.Remove(TxtITU.Text.Length - 1, 1);
                TxtITU.Select(TxtITU.Text.Length, 0);
            }
        }
        #endregion
    }
}
