/*
 * Provides MySQL access in two ways. DoExecNonQ runs a single statement on a fresh connection of
 * its own and reports the outcome through MainWindow.gotError. The TableRead and TableReadSorted
 * overloads instead reopen one shared connection and put a built SELECT into a shared command
 * without executing it. That shared command is tied to the shared connection only after DoConn has
 * run, so DoConn must come before any execution of mySQLcmd.
 */
using MySql.Data.MySqlClient;
using System;
using System.Windows;

namespace ValmeZo
{
    static class DBMySQL
    {
        /// <summary>
        /// Built once, when the class is first used, from the StaticData values at that moment;
        /// later changes to StaticData do not reach either connection. Each value is wrapped in
        /// double quotes inside the string.
        /// </summary>
        static string connectionString = "Server=\"" + StaticData.mySQLdbServer + "\";Port= " + StaticData.mySQLdbServerPort + ";Database=\"" +
        StaticData.mySQLdbName + "\";Uid=\"" + StaticData.dbUserName + "\";Pwd=\"" + StaticData.dbUserPw + "\";SslMode=Preferred;";
        /// <summary>
        /// Shared by every TableRead and TableReadSorted overload, each of which closes and reopens
        /// it on every call.
        /// </summary>
        static MySqlConnection mySQLcon = new MySqlConnection(connectionString);
        static MySqlCommand mySQLcmd = new MySqlCommand();

        /// <summary>
        /// Binds the shared command to the shared connection; until this runs, mySQLcmd has no
        /// connection and cannot execute the text the read methods put into it.
        /// </summary>
        public static void DoConn()
        {
            mySQLcmd.Connection = mySQLcon;
        }

        public static void DoExecNonQ(string command)
        {
            try
            {
                // A private connection for each call, disposed by the using block, so this method
                // neither needs nor disturbs the shared mySQLcon.
                using (var con = new MySqlConnection(connectionString))
                {
                    con.Open();
                    using (var cmd = new MySqlCommand(command, con))
                    {
                        // A failing statement is reported here, and the early return skips the
                        // reset below, so gotError stays true.
                        try
                        {
                            cmd.ExecuteNonQuery();
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show(e.ToString(), System.Reflection.MethodBase.GetCurrentMethod().ToString());
                            MainWindow.gotError = true;
                            return;
                        }
                    }
                }

                // Reached only when the statement ran without throwing, so false here means
                // success to any caller that reads gotError.
                MainWindow.gotError = false;
            }
            catch (Exception ex)
            {
                // Catches failures outside the statement itself, such as Open throwing, and logs
                // them as well as showing them.
                Log.Write(Log.Level.Error, "Error at " + System.Reflection.MethodInfo.GetCurrentMethod() + ":\n" + ex.Message, ex.ToString());
                System.Windows.MessageBox.Show(System.Reflection.MethodInfo.GetCurrentMethod() + ":\n" + ex.Message, "Error at " + System.Reflection.MethodInfo.GetCurrentMethod(), MessageBoxButton.OK, MessageBoxImage.Error);
                MainWindow.gotError = true;
            }
        }

        internal static void TableReadSorted(string tableName, string selectPattern, string sortingOrder, int howManyLines)
        {
            try
            {
                //Building Connection
                mySQLcon.Close();
                // Close comes before Open because Open throws on an already open connection, while
                // Close on a closed one does nothing, so this works whatever state the previous
                // call left.
                mySQLcon.Open();
                // Arguments are inserted verbatim, so each must already be a valid SQL fragment;
                // for example ("QSO", "*", "ID DESC", 10) gives SELECT * FROM QSO ORDER BY ID DESC
                // LIMIT 10.
                mySQLcmd.CommandText = "SELECT " + selectPattern + " FROM " + tableName + " ORDER BY " + sortingOrder + " LIMIT " + howManyLines.ToString();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(System.Reflection.MethodInfo.GetCurrentMethod() + ": " + ex.Message, "Error TableRead", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        internal static void TableReadSorted(string tableName, string selectPattern, string sortingOrder, string condition, int results)
        {
            try
            {
                //Building Connection
                mySQLcon.Close();
                mySQLcon.Open();
                // The same as the other TableReadSorted, with the condition placed in a WHERE
                // clause before ORDER BY; condition "ID > 5" gives ... WHERE ID > 5 ORDER BY ...
                // LIMIT n.
                mySQLcmd.CommandText = "SELECT " + selectPattern + " FROM " + tableName + " WHERE " + condition + " ORDER BY " + sortingOrder + " LIMIT " + results.ToString();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(System.Reflection.MethodInfo.GetCurrentMethod() + ": " + ex.Message, "Error TableRead", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        internal static void TableRead(string tableName, string selectPattern)
        {
            try
            {
                //Building Connection

                mySQLcon.Close();
                mySQLcon.Open();
                // Only the text is set here; the caller executes mySQLcmd and reads the results.
                mySQLcmd.CommandText = "SELECT " + selectPattern + " FROM " + tableName;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Error TableRead", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        internal static void TableRead(string tableName, string selectPattern, string conditions)
        {
            try
            {
                //Building Connection
                mySQLcon.Close();
                mySQLcon.Open();
                mySQLcmd.CommandText = "SELECT " + selectPattern + " FROM " + tableName + " WHERE " + conditions;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Error TableRead", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        internal static void TableRead(string tableName, string selectPattern, string conditions, int topX)
        {
            try
            {
                //Building Connection
                mySQLcon.Close();
                mySQLcon.Open();
                // LIMIT follows WHERE, as MySQL syntax requires; topX 0 gives LIMIT 0, which
                // returns no rows.
                mySQLcmd.CommandText = "SELECT " + selectPattern + " FROM " + tableName + " WHERE " + conditions + " LIMIT " + topX.ToString();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Error TableRead", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        internal static void TableRead(string tableName, string selectPattern, int topX)
        {
            try
            {
                //Building Connection
                mySQLcon.Close();
                mySQLcon.Open();
                mySQLcmd.CommandText = "SELECT " + selectPattern + " FROM " + tableName + " LIMIT " + topX.ToString();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Error TableRead", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
