/*
 * Code-behind for a window that manages application users stored in a MySQL Users table: creating,
 * deleting, activating and deactivating them, changing roles and passwords, and toggling the
 * system-wide option to skip user login. CheckUserRole turns StaticData.UserRole into permission
 * flags and button states. Each action handler rechecks its flag, writes through DB with values
 * passed through SqlValue, closes the connection, logs, and calls FillCombos to reload every user
 * and role list from UserAction. Because FillCombos clears the combo boxes, handlers capture the
 * selected name first and then reselect it or clear the status labels.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using MySql.Data.MySqlClient;


namespace ValmeZo.Settings
{
    public partial class Settings_User : Window
    {
        /// <summary>
        /// Shared by several handlers for the short and the detailed log entry; the create and role
        /// handlers reset both first.
        /// </summary>
        string logText = string.Empty;
        string logLongMessage = string.Empty;

        /// <summary>
        /// Permission flags set by CheckUserRole. Handlers test them on top of the button states
        /// because the Return-key handlers call BtnCreateNewUser_Click and BtnChangePw_Click
        /// directly, bypassing a disabled button.
        /// </summary>
        private bool canDeleteUser;
        private bool canCreateUser;
        private bool canChangeRole;
        private bool canChangePW;
        private bool canActivateUser;
        private bool canDeActivateUser;
        
        /// <summary>
        /// The name to reselect after FillCombos empties a combo box. It keeps its value between
        /// clicks, so the role and password handlers share and reuse it.
        /// </summary>
        private string formerSelectedUser = string.Empty;
        /// <summary>
        /// Copies of the two password-change boxes, compared by CheckPasswordsAreWithoutTypos.
        /// </summary>
        private string newPW = string.Empty;
        private string newPWconfirmed = string.Empty;
        /// <summary>
        /// Target of a password change, updated from CmbUserChangePWList on every selection.
        /// </summary>
        private string userName = string.Empty;
        
        public Settings_User()
        { 
            // InitializeComponent must come first because CheckUserRole and the lines after it set
            // properties on the controls it creates.
            InitializeComponent();
            CheckUserRole();

            // The confirmation controls stay off until a key is pressed in the new user's password
            // box. The change-password button stays off until a key is pressed in its confirmation
            // box.
            LblConfmNewUserPassword.IsEnabled = false;
            PwdConfmNewUserPassword.IsEnabled = false;
            BtnChangePw.IsEnabled  = false;

            FillCombos();

            // Mirrors the stored skip-login option in the checkbox. Setting IsChecked in code
            // raises no Click, so ChkIgnoreUserLogin_Click does not run here.
            if (StaticData.ignoreUserLogin)
            {
                ChkIgnoreUserLogin.IsChecked = true;
            }
            else if (!StaticData.ignoreUserLogin)
            {
                ChkIgnoreUserLogin.IsChecked = false;
            }
      
        }

        /// <summary>
        /// Null becomes an empty string. Any other text goes through MySqlHelper.EscapeString,
        /// which puts a backslash before quote characters and backslashes, e.g. O'Neil becomes
        /// O\'Neil. This lets the value sit inside the single-quoted literals the handlers build.
        /// </summary>
        private static string SqlValue(string value)
        {
            return value == null ? string.Empty : MySqlHelper.EscapeString(value);
        }

        private void SetUserCloseForm_Click(object sender, RoutedEventArgs e)
        {
            // The reader and the connection are closed before the window goes, so no DB handle
            // stays open after it.
            DB.CloseReader();
            DB.CloseCon(); 
            Close();
        }

        /// <summary>
        /// Finds the user entry whose name matches the selection, preselects its role in
        /// CmbRolesList and shows its name, role and active state in the status labels.
        /// </summary>
        private void CmbUserList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (var item in UserAction.UserList)
            {
                if (!string.IsNullOrEmpty(item.Value.UserName))
                {
                    // HasItems is tested first so that the Items.Clear in FillCombos, which can
                    // raise this event with nothing selected, stops before
                    // SelectedItem.ToString().
                    if (CmbUserList.HasItems && CmbUserList.SelectedItem.ToString() == item.Value.UserName)
                    {
                        CmbRolesList.SelectedItem = item.Value.UserRole;

                        // Disable delete-button if user wmsadmin was selected - NEVER delete or rename this user!
                        if (item.Value.UserName == "wmsadmin")
                        {
                            BtnDeleteUser.IsEnabled = false;
                            BtnSetUserRole.IsEnabled = false;
                        }
                        else
                        {
                            BtnDeleteUser.IsEnabled = true;
                            BtnSetUserRole.IsEnabled = true;
                        }
                        US_SelectedUserName.Content = "Selected User: " + item.Value.UserName;
                        US_SelectedUserRole.Content = "Current Role: " + item.Value.UserRole;
                        US_SelectedUserActive.Content = "User is active: " + item.Value.UserIsActive;
                    }
                }
            }
        }

        private void SettingsUserWindowClose_Click(object sender, RoutedEventArgs e)
        {
            // Same teardown as SetUserCloseForm_Click, for the window's second close control.
            DB.CloseReader();
            DB.CloseCon();
            Close();
        }

        // Create new User
        private void TxtNewUserPassword_KeyDown(object sender, KeyEventArgs e)
        {
            // Any key in the password box unlocks the confirmation field.
            LblConfmNewUserPassword.IsEnabled = true;
            PwdConfmNewUserPassword.IsEnabled = true;
        }

        private void PwdConfmNewUserPassword_KeyDown(object sender, KeyEventArgs e)
        {
            // A SuperUser starts with the create button disabled by CheckUserRole. Typing here is
            // what enables it, since canCreateUser is true for that role.
            if (canCreateUser)
            { 
                BtnCreateNewUser.IsEnabled = true;
            }
            
            
            if (e.Key == Key.Return)
            {
                // Checked here so a failed check returns before the click handler.
                // BtnCreateNewUser_Click runs CheckIntegrity again, so valid input is checked
                // twice, but an error box appears only once.
                if(CheckIntegrity())
                {
                    BtnCreateNewUser_Click(sender, e);
                }
                    
            }
        }

        /// <summary>
        /// Checks in order for a non-blank user name, equal password entries, then a selected role
        /// in CmbRolesList2. The first failure shows its own error box and returns false. Two empty
        /// passwords count as equal.
        /// </summary>
        private bool CheckIntegrity()
        {
            if (string.IsNullOrEmpty(TxtNewUserName.Text) || string.IsNullOrWhiteSpace(TxtNewUserName.Text))
            {
                MessageBox.Show("Name of new user missing!\nPlease try again!", "Username error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            if (PwdNewUserPassword.Password != PwdConfmNewUserPassword.Password)
            {
                MessageBox.Show("Passwords for new user don't match!\nPlease try again!", "Password error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
               
            }

            if (CmbRolesList2.SelectedIndex == -1)
            {
                MessageBox.Show($"Please select a role for the new user!", "Role missing!", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }

        private void BtnCreateNewUser_Click(object sender, RoutedEventArgs e)
        {
            // Guards the Return-key path from PwdConfmNewUserPassword_KeyDown, which calls this
            // handler even when the button is disabled.
            if (!canCreateUser)
            {
                return;
            }
            logText = string.Empty;
            logLongMessage = string.Empty;
            if (CheckIntegrity())
            {
                var newUser = new User
                {
                    UserName = TxtNewUserName.Text,
                    Password = PwdNewUserPassword.Password,
                    UserRole = CmbRolesList2.SelectedItem.ToString()
                };
                
                // fill new user into Database
                try
                {
                    // Every new account is stored as active ('yes'), and all three values go
                    // through SqlValue before being placed in quotes.
                    DB.DataInsert("Users", "UserName, UserPW, RoleName, UserIsActive", $"'{SqlValue(newUser.UserName)}', '{SqlValue(newUser.Password)}', '{SqlValue(newUser.UserRole)}', 'yes'");
                    DB.CloseCon();
                    Log.Write(Log.Level.Log, $"User {newUser.UserName} created successfully!");
                    MessageBox.Show($"New user {newUser.UserName} created successfully.", "User created.",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    logText = $"{System.Reflection.MethodBase.GetCurrentMethod()}: {ex.Message}";
                    logLongMessage = ex.ToString();
                    MessageBox.Show($"{System.Reflection.MethodBase.GetCurrentMethod()}: {ex.Message}\n" +
                                    $"Details see log!", "Error creating User",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                    // The connection is closed on failure too, before the full exception text is
                    // logged.
                    DB.CloseCon();
                    Log.Write(Log.Level.Error, logText, logLongMessage);
                }

                // Runs after both success and failure so the lists show the table as it now is.
                FillCombos();
            }
        }

        private void BtnSetUserRole_Click(object sender, RoutedEventArgs e)
        {
            if (!canChangeRole)
            {
                return;
            }
            logText = string.Empty;
            logLongMessage = string.Empty;
            // With no user or no role selected nothing is written, but the lists are still
            // reloaded below.
            if (CmbUserList.SelectedIndex != -1 && CmbRolesList.SelectedIndex != -1)
            {
                var selectedUser = CmbUserList.SelectedItem.ToString();
                // Stored so the user can be reselected after FillCombos clears the list.
                // Reselecting raises the selection handler, which then shows the new role.
                formerSelectedUser = selectedUser;
                var selectedRole = CmbRolesList.SelectedItem.ToString();

                try
                {
                    DB.DataUpdate("Users", $"RoleName = '{SqlValue(selectedRole)}'", $"UserName = '{SqlValue(selectedUser)}'");
                    DB.CloseCon();
                    logText = $"Role of user {selectedUser} changed to {selectedRole}";
                    Log.Write(Log.Level.Log,logText);
                    MessageBox.Show($"Role of user \'{selectedUser}\' switched to : {selectedRole}",
                    "User role changed.", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    logText = $"{System.Reflection.MethodBase.GetCurrentMethod()}: {ex.Message}";
                    logLongMessage = ex.ToString();
                    MessageBox.Show($"{ex.Message}\n" +
                                    "Details see log!", "Error while changing Role",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                    DB.CloseCon();
                    Log.Write(Log.Level.Error, logText, logLongMessage);
                }
            }
            FillCombos();
            // to make sure, that change remains visible after refreshing list:
            if(!string.IsNullOrEmpty(formerSelectedUser))
            {
                CmbUserList.SelectedItem = formerSelectedUser;
            }
            
        }

        /// <summary>
        /// Rebuilds all four combo boxes from scratch, and clearing drops every selection.
        /// UserAction then reloads users and roles. The user names fill both user lists and the
        /// role values fill both role lists, so paired lists hold the same items.
        /// </summary>
        private void FillCombos()
        {
            CmbUserList.Items.Clear();
            CmbRolesList.Items.Clear();
            CmbRolesList2.Items.Clear();
            CmbUserChangePWList.Items.Clear();

            // The reload must come before the loops, which read UserAction.UserList and rolesList.
            UserAction.GetAllUsers();
            UserAction.GetRoles();

            foreach (var item in UserAction.UserList)
            {
                CmbUserList.Items.Add(item.Value.UserName);
                CmbUserChangePWList.Items.Add(item.Value.UserName);
            }

            foreach (var item in UserAction.rolesList)
            {
                CmbRolesList.Items.Add(item.Value);
                CmbRolesList2.Items.Add(item.Value);
            }
        }

        private void BtnDeActivateUser_Click(object sender, RoutedEventArgs e)
        {
            if (!canDeActivateUser)
                return;

            if(CmbUserList.SelectedIndex != -1)
            {
                // Nothing changes unless the user answers Yes.
                if (MessageBox.Show($"Are you sure you want to deactivate " +
                    $"user {CmbUserList.SelectedItem.ToString()}?", "Are you sure?", MessageBoxButton.YesNo, MessageBoxImage.Warning)
                                    == MessageBoxResult.Yes)
                {
                    string box;
                    try
                    {
                        // Only sets the flag to 'no'; the row stays, and BtnActivateUser_Click
                        // sets it back to 'yes'.
                        DB.DataUpdate("Users", "UserIsActive = 'no'", $"Username = '{SqlValue(CmbUserList.SelectedItem.ToString())}'");
                        DB.CloseCon();
                        // The message reads SelectedItem before FillCombos, which empties the list
                        // and would leave nothing selected.
                        box = $"User {CmbUserList.SelectedItem.ToString()} deactivated!";
                        Log.Write(Log.Level.Log, box);
                        FillCombos();
                    }
                    catch (Exception ex)
                    {
                        box = $"{System.Reflection.MethodBase.GetCurrentMethod()}: {ex.Message}";
                        string longMessage = ex.ToString();
                        MessageBox.Show(box, "Error while deactivating user", MessageBoxButton.OK, MessageBoxImage.Error);
                        Log.Write(Log.Level.Error, box, longMessage);
                    }
                }
            }
            else
            {
                MessageBox.Show("Please select a user!", "No user selected.", MessageBoxButton.OK,
                                    MessageBoxImage.Error);
            }
            // Runs on every path, including No and errors, leaving the status labels empty until
            // another user is selected.
            ClearStatusBar();
        }

        private void BtnActivateUser_Click(object sender, RoutedEventArgs e)
        {
            if (!canActivateUser)
                return;

            if (CmbUserList.SelectedIndex != -1)
            {
                if (MessageBox.Show($"Are you sure you want to activate user" +
                    $" {CmbUserList.SelectedItem.ToString()}?", "Are you sure?", MessageBoxButton.YesNo, MessageBoxImage.Warning)
                                    == MessageBoxResult.Yes)
                {
                    string box;
                    try
                    {
                        // Mirror of the deactivation update with 'yes', and the message is again
                        // built before FillCombos clears the selection.
                        DB.DataUpdate("Users", "UserIsActive = 'yes'", $"Username = '{SqlValue(CmbUserList.SelectedItem.ToString())}'");
                        DB.CloseCon();
                        box = $"User {CmbUserList.SelectedItem.ToString()} activated!";
                        Log.Write(Log.Level.Log, box);
                        FillCombos();
                    }
                    catch (Exception ex)
                    {
                        box = $"{System.Reflection.MethodBase.GetCurrentMethod()}: {ex.Message}";
                        string longMessage = ex.ToString();
                        MessageBox.Show(box, "Error while activating user", MessageBoxButton.OK, MessageBoxImage.Error);
                        Log.Write(Log.Level.Error, box, longMessage);
                    }
                }
            }
            else
            {
                MessageBox.Show("Please select a user!", "No user selected.", MessageBoxButton.OK,
                                    MessageBoxImage.Error);
            }

            ClearStatusBar();

        }
        private void BtnDeleteUser_Click(object sender, RoutedEventArgs e)
        {
            if (!canDeleteUser)
                return;

            if(CmbUserList.SelectedIndex != -1)

            {
                if (MessageBox.Show($"Are you sure you want to delete user " +
                       $"{CmbUserList.SelectedItem.ToString()}?\nTHIS ACTION IS IRREVOCABLE!!!", "Are you sure?", MessageBoxButton.YesNo, MessageBoxImage.Warning)
                                   == MessageBoxResult.Yes)
                {
                    string box;
                    try
                    {
                        // Removes the row itself, unlike deactivation. The selection handler keeps
                        // this button disabled for wmsadmin.
                        DB.DataDelete("Users", $"UserName = '{SqlValue(CmbUserList.SelectedItem.ToString())}'");
                        DB.CloseCon();
                        box = $"User {CmbUserList.SelectedItem.ToString()} deleted from Database!";
                        Log.Write(Log.Level.Log, box);
                        FillCombos();
                    }
                    catch (Exception ex)
                    {
                        box = $"{System.Reflection.MethodBase.GetCurrentMethod()}: {ex.Message}";
                        string longMessage = ex.ToString();
                        MessageBox.Show(box, "Error while deleting user", MessageBoxButton.OK, MessageBoxImage.Error);
                        Log.Write(Log.Level.Error, box, longMessage);
                    }
                }
            }
            else
            {
                MessageBox.Show("Please select a user!", "No user selected for deletion", MessageBoxButton.OK,
                                    MessageBoxImage.Error);
            }

            ClearStatusBar();
        }

        /// <summary>
        /// Maps the role to permissions. Admin may do everything. SuperUser may do everything but
        /// delete, though its create button starts disabled and is enabled from the confirmation
        /// password box. Any other role, including an empty one, may only change a password, which
        /// BtnChangePw_Click limits to its own.
        /// </summary>
        public void CheckUserRole()
        {
            if (StaticData.UserRole == "Admin")
            {
                canCreateUser = true;
                canDeleteUser = true;
                canChangeRole = true;
                canChangePW = true;
                canActivateUser = true;
                canDeActivateUser = true;
                BtnDeleteUser.IsEnabled = true;
                BtnSetUserRole.IsEnabled = true;
                BtnCreateNewUser.IsEnabled = true;
                BtnActivateUser.IsEnabled = true;
                BtnDeActivateUser.IsEnabled = true;
            }
            else if (StaticData.UserRole == "SuperUser")
            {
                // SuperUser can't delete users
                canCreateUser = true;
                canDeleteUser = false;
                canChangeRole = true;
                canChangePW = true;
                canActivateUser = true;
                canDeActivateUser = true;
                BtnDeleteUser.IsEnabled = false;
                BtnSetUserRole.IsEnabled = true;
                BtnCreateNewUser.IsEnabled = false;
                BtnActivateUser.IsEnabled = true;
                BtnDeActivateUser.IsEnabled = true;
            }
            else
            {
                canCreateUser = false;
                canDeleteUser = false;
                canChangeRole = false;
                canChangePW = true;
                canActivateUser = false;
                canDeActivateUser = false;
                BtnDeleteUser.IsEnabled = false;
                BtnSetUserRole.IsEnabled = false;
                BtnCreateNewUser.IsEnabled = false;
                BtnActivateUser.IsEnabled = false;
                BtnDeActivateUser.IsEnabled = false;
            }
        }

        /// <summary>
        /// Return, like Tab, moves on to the confirmation box.
        /// </summary>
        private void PwdChangeUserPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                PwdChangeUserPasswordConfirm.Focus();
            }
        }

        private void PwdChangeUserPasswordConfirm_KeyDown(object sender, KeyEventArgs e)
        {
            // Any key in the confirmation box enables the change button. Return submits directly,
            // which is why BtnChangePw_Click checks canChangePW itself.
            BtnChangePw.IsEnabled = true;
            if (e.Key == Key.Return)
            {
                BtnChangePw_Click(sender, e);
            }
        }

        private void CmbUserChangePWList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CmbUserChangePWList.SelectedIndex != -1)
            {
                // Remembered for BtnChangePw_Click, which saves it in formerSelectedUser to
                // reselect after the reload.
                userName = CmbUserChangePWList.SelectedItem.ToString();
            }
        }

        private void BtnChangePw_Click(object sender, RoutedEventArgs e)
        {
            // Checked before anything else: a non-Admin may only target its own name. For example,
            // user bob with role User selecting alice gets this warning and is asked nothing more.
            // With no user selected the check passes and the flow reaches the confirmation dialog.
            if (StaticData.UserRole != "Admin" && CmbUserChangePWList.SelectedIndex != -1
                && CmbUserChangePWList.SelectedItem.ToString() != StaticData.UserName)
            {
                MessageBox.Show("You can only change your own password.", "Not allowed",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Short-circuit evaluation shows the confirmation question only when canChangePW is
            // true, and any answer but Yes stops here.
            if (!canChangePW || !ConfirmChangePassword())
            {
                return;
            }
            if (CmbUserChangePWList.SelectedIndex != -1)
            {
                formerSelectedUser = userName;
                userName = CmbUserChangePWList.SelectedItem.ToString();
                newPW = PwdChangeUserPassword.Password.ToString();
                newPWconfirmed = PwdChangeUserPasswordConfirm.Password.ToString();

                // On a mismatch only the confirmation box is cleared and refocused for retyping.
                // The method returns before FillCombos, which keeps the current selection.
                if(!CheckPasswordsAreWithoutTypos())
                {
                    MessageBox.Show($"Passwords don't match!", "Password Error",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    PwdChangeUserPasswordConfirm.Clear();
                    PwdChangeUserPasswordConfirm.Focus();
                    newPWconfirmed = string.Empty;
                    return;
                }
                try
                {
                    DB.DataUpdate("Users", $"UserPW = '{SqlValue(newPW)}'", $"UserName = '{SqlValue(userName)}'");
                    DB.CloseCon();
                    // The log records both the target user and the acting user.
                    logText = $"Password of user {userName} changed by {StaticData.UserName}";
                    Log.Write(Log.Level.Log, logText);
                    MessageBox.Show($"Password of user \'{userName}\' changed.",
                        "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    logText = $"{System.Reflection.MethodBase.GetCurrentMethod()}: {ex.Message}";
                    logLongMessage = ex.ToString();
                    MessageBox.Show($"{ex.Message}\n" +
                                    "Details see log!", "Error while changing Password",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                    DB.CloseCon();
                    Log.Write(Log.Level.Error, logText, logLongMessage);
                }
            }
            // Also reached when no user was selected, after the confirmation dialog; in that case
            // only the lists are reloaded.
            FillCombos();
            // to make sure, that change remains visible after refreshing list:
            if (!string.IsNullOrEmpty(formerSelectedUser))
            {
                CmbUserChangePWList.SelectedItem = formerSelectedUser;
            }
        }
        /// <summary>
        /// An exact, case-sensitive comparison of the two stored entries.
        /// </summary>
        private bool CheckPasswordsAreWithoutTypos()
        {
            if (newPW != newPWconfirmed)
            {
                return false;
            }
            else
                return true;
        }

        private bool ConfirmChangePassword()
        {
            if (MessageBox.Show("Are you sure you want to change the password?", "Change Password",
                MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {

                return false;
            }
            return true;
        }

        /// <summary>
        /// Empties the three selection labels that CmbUserList_SelectionChanged fills.
        /// </summary>
        private void ClearStatusBar()
        {
            US_SelectedUserName.Content = string.Empty;
            US_SelectedUserRole.Content = string.Empty;
            US_SelectedUserActive.Content = string.Empty;
        }

        private void ChkIgnoreUserLogin_Click(object sender, RoutedEventArgs e)
        {
            // Only switching the option on is limited to Admin; the checkbox is reset and nothing
            // is written. Clearing it is open to any role.
            if (ChkIgnoreUserLogin.IsChecked == true && StaticData.UserRole != "Admin")
            {
                ChkIgnoreUserLogin.IsChecked = false;
                MessageBox.Show("Only an administrator can disable the user credentials.", "Not allowed",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (ChkIgnoreUserLogin.IsChecked == true)
            {
                StaticData.ignoreUserLogin = true ;
                // logText is built before the next line replaces UserName, so the log names the
                // person who switched login off rather than "System".
                logText = "User & credentials DEACTIVATED by user " + StaticData.UserName;

                // For the rest of this session the application runs as the Admin "System". The
                // stored setting applies to later starts, as the message below says.
                StaticData.UserName = "System";
                StaticData.UserRole = "Admin";

                // Persists the flag in the System table.
                DB.DataUpdate("System", "IgnoreUserLogin = true");
            }
            else if(ChkIgnoreUserLogin.IsChecked == false)
            {
                StaticData.ignoreUserLogin = false;
                DB.DataUpdate("System", "IgnoreUserLogin = false");
                logText = "User & credentials reactivated.";
            }
            // One CloseCon covers the update of either branch.
            DB.CloseCon();
            MessageBox.Show("These changes will come into effect after restarting the application!",
            "User & credentials de/activated",
            MessageBoxButton.OK, MessageBoxImage.Information);
            // Logged at the Application level whether the option was switched on or off.
            Log.Write(Log.Level.Application, logText);

        }
    }
}
