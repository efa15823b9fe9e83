/*
 * Runs the login dialog: it loads the configuration, brings the database up to the required
 * version, and checks typed credentials before opening MainWindow. When the window loads, it reads
 * the "ignore credentials" setting and loads the user/password pairs into DB.UserLogin. It reloads
 * those pairs on every keystroke in the user name box. A login click matches the typed name
 * against those pairs and copies the name and role into StaticData. It counts wrong passwords in a
 * field that persists across clicks and deactivates the account in the Users table after the third
 * miss.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ValmeZo
{
    public partial class Login : Window
    {
        /// <summary>
        /// Wrong-password counter for the lifetime of this window, shared by every name typed. Once
        /// it reaches 3, the loop below no longer matches any name. Later clicks then show both the
        /// lock message and the "unknown user" message.
        /// </summary>
        private int pwCount;
        private bool userFound;
        /// <summary>
        /// Not reset at the start of a click, so it keeps the result of the last click that matched
        /// a user name.
        /// </summary>
        private bool pwMatch;

        public static bool updInProg = false;
        public static bool ApplicationStart = true;

        public Login()
        {
            InitializeComponent();
            // Configuration is read before the latest version is queried and stored in StaticData.
            BootReadConfig.GetData();
            StaticData.availableProgramVersion = BootReadConfig.GetLatestVersionInfo();
        }

        /// <summary>
        /// Alpha takes precedence over beta. The chosen text is shown only while
        /// StaticData.startCount is below 4.
        /// </summary>
        private void BetaVersionHint()
        {
            string alphaHint = "WARNING!\nThis program is in EARLY DEVELOPMENT stage.\n\nNot for productive use! Only use for testing purposes!\n\nPlease report bugs to support@logbook.example";
            string betaHint = "Please note:\nThis program is in beta testing stage.\nBugs and crashes might eventually occur.\n\nPlease report bugs to support@logbook.example\n----------------------------------------------\nBitte beachten:\nDu arbeitest mit einer BETA-Version von ValmeZo.\nBugs und Abstürze sind durchaus noch möglich.\n\nFehler bitte melden an support@logbook.example";
            string hint = string.Empty;
            if (StaticData.isAlphaVersion)
            {
                hint = alphaHint;
            }
            else if (StaticData.isBetaVersion)
            {
                hint = betaHint;
            };
            if (StaticData.startCount < 4)
            {
                MessageBox.Show(hint, "IMPORTANT!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            };
        }

        /// <summary>
        /// Prepares text for a quoted SQL literal. Null becomes empty and single quotes are
        /// doubled, so O'Brien becomes O''Brien. For MySQL, backslashes are doubled too, so a\b
        /// becomes a\\b.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            if (value == null)
            {
                return string.Empty;
            };
            string escaped = value;
            if (StaticData.DBType == "MySQL")
            {
                escaped = escaped.Replace("\\", "\\\\");
            };
            return escaped.Replace("'", "''");
        }

        private void BtnLogin_Click(object sender, RoutedEventArgs e)
        {
            if (!StaticData.ignoreUserLogin)
            {
                userFound = false;
                // Names are compared exactly, with ordinal and case-sensitive ==. A match is
                // ignored once three wrong passwords have been counted.
                foreach (KeyValuePair<string, string> userLogin in DB.UserLogin)
                {
                    if (TxtUserName.Text == userLogin.Key && pwCount < 3)
                    {
                        userFound = true;
                        StaticData.UserName = userLogin.Key.ToString();
                        // UserList is refilled before the role lookup. If several entries carry
                        // the name, the last one wins. If none does, the previous role stays.
                        UserAction.GetAllUsers();
                        foreach (KeyValuePair<int, User> user in UserAction.UserList)
                        {
                            if (user.Value.UserName == StaticData.UserName)
                            {
                                StaticData.UserRole = user.Value.UserRole;
                            };
                        }
                        if (PwdUserPassword.Password == userLogin.Value)
                        {
                            pwMatch = true;
                        }
                        else
                        {
                            // Only the first two failures show this message; the third is reported
                            // by the lock message below.
                            if (pwCount < 2)
                            {
                                MessageBox.Show("Wrong password.\nPlease try again.", "ERROR", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            };
                            pwCount++;
                            pwMatch = false;
                            PwdUserPassword.Clear();
                        };
                    };
                }
                // Example: three clicks with a wrong password raise pwCount to 1, 2 and 3. On the
                // third click pwMatch is false, so the lock message appears.
                if (pwCount >= 3 && !pwMatch)
                {
                    MessageBox.Show("You entered a wrong password 3 x.\nThe account of user " + TxtUserName.Text + " has been diabled.\nPlease contact the administrator.",
                        "3x wrong password", MessageBoxButton.OK, MessageBoxImage.Error);
                    // The account named "wmsadmin" is still told it is locked but is never
                    // deactivated in the database.
                    if (TxtUserName.Text != "wmsadmin")
                    {
                        StaticData.UserName = "System";
                        string logText = "User \"" + TxtUserName.Text + "\" disabled by system due to 3x wrong password";
                        Log.Write(Log.Level.Application, logText);
                        // The typed name goes into a quoted WHERE literal, so it is escaped first.
                        DB.DataUpdate("Users", "UserIsActive = 'no'", "Username = '" + EscapeSqlLiteral(TxtUserName.Text) + "'");
                        DB.CloseCon();
                    };
                };
                if (!userFound)
                {
                    MessageBox.Show("The user '" + TxtUserName.Text + "' is unknown (maybe inactive?).\nPlease try again or contact your administrator.",
                        "User not found", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                };
                if (userFound && pwMatch)
                {
                    Log.Write(Log.Level.Application, "Login successful of user \"" + StaticData.UserName + "\"");
                    // The main window is shown before this one closes. Under WPF's default
                    // shutdown mode, closing the only open window first would end the application.
                    MainWindow mainWindow = new MainWindow();
                    mainWindow.Show();
                    Close();
                    return;
                };
            }
            else
            {
                // No name or password check happens here. Whatever StaticData.UserName already
                // holds is logged as the user.
                Log.Write(Log.Level.Application, "Login successful with Standard-User \"" + StaticData.UserName + "\"");
                MainWindow mainWindow = new MainWindow();
                mainWindow.Show();
                Close();
            };
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The reader and the connection are closed before the application shuts down.
            DB.CloseReader();
            DB.CloseCon();
            Application.Current.Shutdown();
        }

        private void PwdUserPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // The KeyEventArgs is passed on as the RoutedEventArgs the click handler expects.
                BtnLogin_Click(sender, e);
            };
        }

        private void TxtUserName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Reloads the pairs on every text change, so a login always compares against the
            // database as it was at the last keystroke.
            DB.UserLogin.Clear();
            DB.GetUserData();
        }

        private void LoginWindow_Loaded(object sender, RoutedEventArgs e)
        {
            StBLoginStatusMessage.Visibility = Visibility.Visible;
            StBLoginStatusMessage.Content = "Checking Database....";
            DBUpdate.CheckDBVersion();
            if (StaticData.isAlphaVersion || StaticData.isBetaVersion)
            {
                BetaVersionHint();
            };
            // This reads the flag the version check just evaluated.
            if (DBUpdate.UpdateRequired)
            {
                // All inputs are locked during the update. Login and Cancel are re-enabled further
                // down, and the name and password boxes only if credentials are required.
                TxtUserName.IsEnabled = false;
                PwdUserPassword.IsEnabled = false;
                BtnCancel.IsEnabled = false;
                BtnLogin.IsEnabled = false;
                // "##0.0##" with en-US gives a dot and one to three decimals, so 2 shows as "2.0"
                // and 1.25 as "1.25".
                StBLoginStatusMessage.Content = "Updating Database from V"
                    + StaticData.ActualDBversion.ToString("##0.0##", CultureInfo.CreateSpecificCulture("en-US"))
                    + " to V"
                    + StaticData.RequiredDBversion.ToString("##0.0##", CultureInfo.CreateSpecificCulture("en-US"));
                // Repeats until the actual version reaches the required one. Each pass relies on
                // CheckRequiredFields raising ActualDBversion.
                while (StaticData.RequiredDBversion > StaticData.ActualDBversion)
                {
                    DBUpdate.CheckRequiredFields();
                }
                StBLoginStatusMessage.Content = "Database updated to Version "
                    + StaticData.ActualDBversion.ToString("##0.0##", CultureInfo.CreateSpecificCulture("en-US"));
            }
            else
            {
                StBLoginStatusMessage.Content = string.Empty;
            };
            // On the first start this text replaces any update or empty status set above.
            if (StaticData.startCount == 1)
            {
                StBLoginStatusMessage.Foreground = Brushes.Red;
                StBLoginStatusMessage.FontWeight = FontWeights.Bold;
                StBLoginStatusMessage.Content = "First start. User: admin / PW: admin.    ADD YOUR OWN USER IN SETTINGS!";
            };
            BtnCancel.IsEnabled = true;
            BtnLogin.IsEnabled = true;
            UserAction.CheckIgnoreUserCredentials();
            // Reads the flag after CheckIgnoreUserCredentials has run.
            if (!StaticData.ignoreUserLogin)
            {
                ChkIgnoreUserLogin.IsChecked = false;
                LblUserName.IsEnabled = true;
                TxtUserName.IsEnabled = true;
                LblPassword.IsEnabled = true;
                PwdUserPassword.IsEnabled = true;
                // Login pairs are loaded only when credentials will be checked.
                DB.UserLogin.Clear();
                DB.GetUserData();
            }
            else
            {
                ChkIgnoreUserLogin.IsChecked = true;
                LblUserName.IsEnabled = false;
                TxtUserName.IsEnabled = false;
                LblPassword.IsEnabled = false;
                PwdUserPassword.IsEnabled = false;
            };
            // Unlike the status text, the version here uses the default ToString, which follows
            // the current culture.
            LoginWindow.Title = "\\\\/\\//Log   V" + StaticData.programVersion + "   (DB v" + StaticData.ActualDBversion.ToString() + ")";
            TxtUserName.Focus();
        }

        private void ChkIgnoreUserLogin_Click(object sender, RoutedEventArgs e)
        {
            string logText = string.Empty;
            // IsChecked already holds the new state when Click fires. Ticking the box while
            // credentials are still required is undone and refused. So the disable branch below
            // runs only when StaticData.ignoreUserLogin is already true.
            if (ChkIgnoreUserLogin.IsChecked == true && !StaticData.ignoreUserLogin)
            {
                // nobody is logged in yet: only an administrator may disable the credentials, in Settings / Users
                ChkIgnoreUserLogin.IsChecked = false;
                MessageBox.Show("Only an administrator can disable the user credentials, in Settings / Users.",
                    "Not allowed", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (ChkIgnoreUserLogin.IsChecked == true)
            {
                StBLoginStatusMessage.Content = "     **** You disabled the user credentials. Use at your own risk! ****";
                LblUserName.IsEnabled = false;
                TxtUserName.IsEnabled = false;
                LblPassword.IsEnabled = false;
                PwdUserPassword.IsEnabled = false;
                StaticData.ignoreUserLogin = true;
                DB.DataUpdate("System", "IgnoreUserLogin = TRUE");
                logText = "User & credentials DEACTIVATED.";
            }
            else if (ChkIgnoreUserLogin.IsChecked == false)
            {
                // Unticking restores the inputs, clears the flag in memory and writes FALSE to the
                // System table.
                StBLoginStatusMessage.Content = string.Empty;
                LblUserName.IsEnabled = true;
                TxtUserName.IsEnabled = true;
                LblPassword.IsEnabled = true;
                PwdUserPassword.IsEnabled = true;
                StaticData.ignoreUserLogin = false;
                DB.DataUpdate("System", "IgnoreUserLogin = FALSE");
                logText = "User & credentials reactivated.";
            };
            // The connection is closed after either write. If IsChecked is null, neither branch
            // runs and an empty text is logged.
            DB.CloseCon();
            Log.Write(Log.Level.Application, logText);
        }

        private void LoginWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the password box bubbles up here as well. Acting only when credentials are
            // ignored avoids a second login call; in that state the password box is disabled.
            if (StaticData.ignoreUserLogin && e.Key == Key.Return)
            {
                BtnLogin_Click(sender, e);
            };
        }
    }
}
