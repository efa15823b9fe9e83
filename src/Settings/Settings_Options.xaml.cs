/*
 * Lets a user edit the database connection settings, write them to the DB config file and restart
 * the application so they take effect. On construction the window applies role-based visibility,
 * sets the radio buttons and which fields are enabled from StaticData.DBType, and fills the path
 * fields; the Loaded handler then fills every field from StaticData. Edit handlers only set the
 * hasChanged flag, which gates saving on explicit save and on close. Saving copies the field
 * values into StaticData, writes one Key=value line per setting, and restarts the application once
 * the write has succeeded.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValmeZo.Settings
{
    /// <summary>
    /// Interaktionslogik für Settings_Options.xaml
    /// </summary>
    public partial class Settings_Options : Window
    {
        /// <summary>
        /// True once the user has touched any field; cleared after the window is filled and after a
        /// successful save, and checked by both the save button and the closing handler.
        /// </summary>
        bool hasChanged;

        public Settings_Options()
        {
            InitializeComponent();
            CheckUserRole();
            CheckDBType();
            //in which database we store the data
            TxtSettingsDatabaseLocation.Text = StaticData.accdbPath + @"\" + StaticData.accdbName;
            // Cleared last so that the text assignments above, which raise TextChanged on the
            // boxes, don't leave a freshly opened window marked as edited.
            TxtSettingsDatabaseACCDBBackupLocation.Text = StaticData.accdBackupPath;
            hasChanged = false;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // With no edits the window closes silently; otherwise a Yes runs the normal save path,
            // which asks again with OK/Cancel and, on success, restarts the program. A No or a
            // Cancel in that second prompt still lets the window close without saving.
            if (hasChanged)
                if (MessageBox.Show("Do you want to save the changes?",
                        "Content changed!", MessageBoxButton.YesNo, MessageBoxImage.Question) ==
                    MessageBoxResult.Yes)
                {
                    BtnSettingsDatabaseSaveConfig_Click(sender, null);
                }
        }

        private void CloseWindowMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CheckDBType()
        {
            // The match is case-sensitive, so "mysql" falls to the default branch, which only
            // checks the Access radio button and leaves every field's enabled state as designed in
            // the markup.
            switch (StaticData.DBType)
            {
                case "MSAccess":
                    RbtSettingsDatabaseMSAccess.IsChecked = true;
                    RbtSettingsDatabaseMySQL.IsChecked = false;
                    // Only the Access branch sets the standard file extension; the MySQL branch
                    // leaves it at whatever it held before.
                    StaticData.stdFileExt = "*.accdb";
                    LblSettingsDatabaseLocation.IsEnabled = true;
                    TxtSettingsDatabaseLocation.IsEnabled = true;
                    BtnSettingsDatabaseLocationBrowser.IsEnabled = true;

                    LblSettingsDatabaseACCDBBackupLocation.IsEnabled = true;
                    TxtSettingsDatabaseACCDBBackupLocation.IsEnabled = true;
                    BtnSettingsDatabaseBrowseACCDBBackupLocation.IsEnabled = true;


                    LblSettingsDBServer.IsEnabled = false;
                    TxtSettingsDBServer.IsEnabled = false;
                    LblSettingsDatabaseNameOnServer.IsEnabled = false;
                    TxtSettingsDatabaseNameOnServer.IsEnabled = false;
                    LblSettingsDatabaseUserName.IsEnabled = false;
                    TxtSettingsDatabaseUserName.IsEnabled = false;
                    LblSettingsDatabaseUserPW.IsEnabled = false;
                    PwdSettingsDatabaseUserPW.IsEnabled = false;
                    break;

                case "MySQL":
                    RbtSettingsDatabaseMySQL.IsChecked = true;
                    RbtSettingsDatabaseMSAccess.IsChecked = false;
                    LblSettingsDatabaseLocation.IsEnabled = false;
                    TxtSettingsDatabaseLocation.IsEnabled = false;
                    BtnSettingsDatabaseLocationBrowser.IsEnabled = false;

                    LblSettingsDatabaseACCDBBackupLocation.IsEnabled = false;
                    TxtSettingsDatabaseACCDBBackupLocation.IsEnabled = false;
                    BtnSettingsDatabaseBrowseACCDBBackupLocation.IsEnabled = false;

                    LblSettingsDBServer.IsEnabled = true;
                    TxtSettingsDBServer.IsEnabled = true;
                    LblSettingsDatabaseNameOnServer.IsEnabled = true;
                    TxtSettingsDatabaseNameOnServer.IsEnabled = true;
                    LblSettingsDatabaseUserName.IsEnabled = true;
                    TxtSettingsDatabaseUserName.IsEnabled = true;
                    LblSettingsDatabaseUserPW.IsEnabled = true;
                    PwdSettingsDatabaseUserPW.IsEnabled = true;
                    break;
                default:
                    RbtSettingsDatabaseMSAccess.IsChecked = true;
                    RbtSettingsDatabaseMySQL.IsChecked = false;
                    break;
            }
        }

        private void SetDBTypeFromRadioButtons()
        {
            // Maps the radio buttons back onto StaticData.DBType. The Access branch returns before
            // the provider-string call, while a MySQL selection, or neither button checked (DBType
            // unchanged), reaches it.
            if (RbtSettingsDatabaseMSAccess.IsChecked == true)
            {
                StaticData.DBType = "MSAccess";
                return;
            }
            else
            {
                if (RbtSettingsDatabaseMySQL.IsChecked == true)
                {
                    StaticData.DBType = "MySQL";
                }
            }

            BootReadConfig.SetProviderString();
        }

        private void BtnSettingsDatabaseLocationBrowser_Click(object sender, RoutedEventArgs e)
        {
            // Set before the dialog opens, so even a cancelled dialog marks the form as edited.
            hasChanged = true;
            {
                try
                {
                    // The start folder is "DB" beside the parent of the current directory, e.g.
                    // C:\App\bin gives C:\App\DB. At a drive root GetDirectoryName returns null,
                    // Path.Combine throws, and the catch below logs it and shows the message.
                    var dialog = new System.Windows.Forms.OpenFileDialog
                    {
                  Multiselect = false, InitialDirectory = Path.Combine(Path.GetDirectoryName(Directory.GetCurrentDirectory()), "DB"), Filter = "All files (*.*)|*.*",
                  Title = "Please select a database file"
                    };
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        TxtSettingsDatabaseLocation.Text = dialog.FileName;
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(Log.Level.Error,
                        "Error in setting new database file via File Open Dialog", ex.Message, ex.ToString());
                    MessageBox.Show(ex.Message, "Error");
                }
            }
        }

        private void BtnSettingsDatabaseSaveConfig_Click(object sender, RoutedEventArgs e)
        {
            // With no edits the button does nothing at all, not even the warning prompt.
            if (!hasChanged)
                return;
            else
            {
                var result = MessageBox.Show(
                    "ATTENTION!\nThis will restart the program!" +
                    "\nAre you sure you know what you are doing?\nOnly click OK if you are absolutely aware.",
                    "WARNING", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
                // Both log lines are written as soon as the prompt closes, before the Cancel
                // check, so a cancelled save is logged too.
                Log.Write(Log.Level.Application, "DB.config changed " + DateTime.Now + " by " + StaticData.UserName);
                Log.Write(Log.Level.Application, "Application restart triggered " + DateTime.Now + " by " + StaticData.UserName);
                if (result == MessageBoxResult.Cancel)
                {
                    return;
                }
            }

            if (RbtSettingsDatabaseMSAccess.IsChecked == true)
            {
                StaticData.DBType = "MSAccess";
            }
            else
            {
                if (RbtSettingsDatabaseMySQL.IsChecked == true)
                {
                    StaticData.DBType = "MySQL";
                }
            }

            // Only an edited backup path is copied; an unchanged one keeps the same StaticData
            // value either way.
            if (TxtSettingsDatabaseACCDBBackupLocation.Text != StaticData.accdBackupPath)
            {
                StaticData.accdBackupPath = TxtSettingsDatabaseACCDBBackupLocation.Text;
            }

            StaticData.mySQLdbServer = TxtSettingsDBServer.Text;

            // The port has no field in this window, so it is only defaulted here, e.g. an empty
            // value becomes "3306" in the file; a port already read from the config is kept.
            if (string.IsNullOrEmpty(StaticData.mySQLdbServerPort))
            {
                StaticData.mySQLdbServerPort = "3306";
            }
            StaticData.mySQLdbName = TxtSettingsDatabaseNameOnServer.Text;
            StaticData.dbUserName = TxtSettingsDatabaseUserName.Text;
            StaticData.dbUserPw = PwdSettingsDatabaseUserPW.Password;
            // The whole text of the location box, folder and file name together, becomes the data
            // source, not the separate path and name fields used to fill it.
            StaticData.dataSourceString = TxtSettingsDatabaseLocation.Text;

            // Repeats the DBType assignment made just above from the same buttons and also lets
            // the MySQL choice refresh the provider string.
            SetDBTypeFromRadioButtons();
            try
            {
                // FileMode.Create replaces any existing config file, so every key must be written
                // here or it is lost. Lines are joined with "\n" only, e.g.
                // "Type=MySQL\nPath=...", and keys for the unused database type are written as
                // well.
                var fs = new FileStream(StaticData.DBconfigFile, FileMode.Create);

                var sw = new StreamWriter(fs);
                //Path
                sw.Write("Type=" + StaticData.DBType);
                sw.Write("\nPath=" + StaticData.dataSourceString);
                sw.Write("\nACCDBbackupLocation=" + StaticData.accdBackupPath);

                sw.Write("\nMySQLServer=" + StaticData.mySQLdbServer);
                sw.Write("\nMySQLServerPort=" + StaticData.mySQLdbServerPort);
                sw.Write("\nMyMySQLDBName=" + StaticData.mySQLdbName);
                sw.Write("\nUserName=" + StaticData.dbUserName);
                sw.Write("\nUserPW=" + StaticData.dbUserPw);

                // Closing the writer flushes its buffer and closes the underlying stream; if a
                // Write throws first, neither is closed before the catch runs.
                sw.Close();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.ToString(), MethodBase.GetCurrentMethod().ToString(), MessageBoxButton.OK,
                    MessageBoxImage.Error);
                // A failed write returns before the restart, so hasChanged stays true and the
                // close prompt will offer to save again, although StaticData already holds the new
                // values.
                return;
            }

            MessageBox.Show("Changes saved.\nThe application is now going to restart!",
                "Success. Restart required.", MessageBoxButton.OK, MessageBoxImage.Information);

            hasChanged = false;
            // Set before RestartApp.Now so that MainWindow can tell this shutdown is a restart.
            MainWindow.isRestart = true;
            RestartApp.Now();
        }

        /// <summary>
        /// Mirrors the MySQL branch of CheckDBType for the enabled states, but unlike it also marks
        /// the form as edited and does not touch the file extension.
        /// </summary>
        private void RbtSettingsDatabaseMySQL_Click(object sender, RoutedEventArgs e)
        {
            hasChanged = true;
            LblSettingsDatabaseLocation.IsEnabled = false;
            TxtSettingsDatabaseLocation.IsEnabled = false;
            BtnSettingsDatabaseLocationBrowser.IsEnabled = false;
            LblSettingsDatabaseACCDBBackupLocation.IsEnabled = false;
            TxtSettingsDatabaseACCDBBackupLocation.IsEnabled = false;
            BtnSettingsDatabaseBrowseACCDBBackupLocation.IsEnabled = false;

            LblSettingsDBServer.IsEnabled = true;
            TxtSettingsDBServer.IsEnabled = true;
            LblSettingsDatabaseNameOnServer.IsEnabled = true;
            TxtSettingsDatabaseNameOnServer.IsEnabled = true;
            LblSettingsDatabaseUserName.IsEnabled = true;
            TxtSettingsDatabaseUserName.IsEnabled = true;
            LblSettingsDatabaseUserPW.IsEnabled = true;
            PwdSettingsDatabaseUserPW.IsEnabled = true;
        }

        /// <summary>
        /// Mirrors the Access branch of CheckDBType for the enabled states and marks the form
        /// edited, without setting stdFileExt.
        /// </summary>
        private void RbtSettingsDatabaseMSAccess_Click(object sender, RoutedEventArgs e)
        {
            hasChanged = true;
            LblSettingsDatabaseLocation.IsEnabled = true;
            TxtSettingsDatabaseLocation.IsEnabled = true;
            BtnSettingsDatabaseLocationBrowser.IsEnabled = true;
            LblSettingsDatabaseACCDBBackupLocation.IsEnabled = true;
            TxtSettingsDatabaseACCDBBackupLocation.IsEnabled = true;
            BtnSettingsDatabaseBrowseACCDBBackupLocation.IsEnabled = true;

            LblSettingsDBServer.IsEnabled = false;
            TxtSettingsDBServer.IsEnabled = false;
            LblSettingsDatabaseNameOnServer.IsEnabled = false;
            TxtSettingsDatabaseNameOnServer.IsEnabled = false;
            LblSettingsDatabaseUserName.IsEnabled = false;
            TxtSettingsDatabaseUserName.IsEnabled = false;
            LblSettingsDatabaseUserPW.IsEnabled = false;
            PwdSettingsDatabaseUserPW.IsEnabled = false;
        }

        private void TxtSettingsDatabaseLocation_GotFocus(object sender, RoutedEventArgs e)
        {
            // Merely focusing the location box counts as an edit, so clicking into it and leaving
            // triggers the save prompt on close.
            hasChanged = true;
        }

        private void TxtSettingsDatabaseLocation_TextChanged(object sender, TextChangedEventArgs e)
        {
            hasChanged = true;
        }

        private void TxtSettingsDBServer_TextChanged(object sender, TextChangedEventArgs e)
        {
            hasChanged = true;
        }

        private void TxtSettingsDatabaseNameOnServer_TextChanged(object sender, TextChangedEventArgs e)
        {
            hasChanged = true;
        }

        private void TxtSettingsDatabaseUserName_TextChanged(object sender, TextChangedEventArgs e)
        {
            hasChanged = true;
        }

        /// <summary>
        /// A PasswordBox has no TextChanged event, so typed text input is the signal used for the
        /// password field.
        /// </summary>
        private void PwdSettingsDatabaseUserPW_TextInput(object sender, TextCompositionEventArgs e)
        {
            hasChanged = true;
        }

        private void TxtSettingsDatabaseACCDBBackupLocation_TextChanged(object sender, TextChangedEventArgs e)
        {
            hasChanged = true;
        }

        public void CheckUserRole()
        {
            // Role names are compared case-sensitively. Admin sees the database tab, SuperUser
            // gets it collapsed (no space kept), and any other role, including null, gets it
            // hidden, which keeps its layout space; both non-admin cases also collapse the
            // contents panel.
            if (StaticData.UserRole == "Admin")
            {
                TabSettingsDatabase.Visibility = Visibility.Visible;
            }
            else if (StaticData.UserRole == "SuperUser")
            {
                TabSettingsDatabase.Visibility = Visibility.Collapsed;
                PnlTabSettingsContents.Visibility = Visibility.Collapsed;
            }
            else
            {
                TabSettingsDatabase.Visibility = Visibility.Hidden;
                PnlTabSettingsContents.Visibility = Visibility.Collapsed;
            }
        }

        private void BtnSettingsDatabaseBrowseACCDBBackupLocation_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the other browse button, this sets no flag itself; the edit is picked up only
            // through the backup box's TextChanged when a folder is chosen.
            var folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                TxtSettingsDatabaseACCDBBackupLocation.Text = folderDialog.SelectedPath;
            }
        }

        private void WindowSettingsOptions_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the radio buttons are resynced here; which fields are enabled still comes from
            // CheckDBType in the constructor. An unknown type leaves the buttons as CheckDBType
            // set them.
            if (StaticData.DBType == "MSAccess")
            {
                RbtSettingsDatabaseMSAccess.IsChecked = true;
                RbtSettingsDatabaseMySQL.IsChecked = false;
            }

            if (StaticData.DBType == "MySQL")
            {
                RbtSettingsDatabaseMySQL.IsChecked = true;
                RbtSettingsDatabaseMSAccess.IsChecked = false;
            }

            // Repeats the constructor's path fill and adds the MySQL fields and password, all of
            // which raise change events.
            TxtSettingsDatabaseLocation.Text = StaticData.accdbPath + @"\" + StaticData.accdbName;
            TxtSettingsDatabaseACCDBBackupLocation.Text = StaticData.accdBackupPath;
            TxtSettingsDBServer.Text = StaticData.mySQLdbServer;
            TxtSettingsDatabaseNameOnServer.Text = StaticData.mySQLdbName;
            TxtSettingsDatabaseUserName.Text = StaticData.dbUserName;
            PwdSettingsDatabaseUserPW.Password = StaticData.dbUserPw;
            // Reset after all fields are filled so that loading the stored values is not mistaken
            // for a user edit.
            hasChanged = false;
        }
    }
}
