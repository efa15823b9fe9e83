/*
 * Brings an existing database schema up to the version the program requires, for either an Access
 * or a MySQL backend chosen by StaticData.DBType. CheckDBVersion reads the stored version from the
 * System table and sets UpdateRequired, which CheckRequiredFields needs before it runs any step.
 * Each step fills reqColumns with the columns it wants and drops those that
 * CheckColumnsAlreadyExisting finds present. GenerateReqString turns the rest into a column list,
 * and AddAlterTableString queues an ALTER TABLE from it. The queued statements then go one by one
 * through DoUpdate. The static fields carry this state between the helpers and are reset at the
 * start of each step.
 */
using System;
using System.Reflection;

namespace ValmeZo
{
    static class DBUpdate
    {
        /// <summary>
        /// Set by CheckDBVersion; CheckRequiredFields does nothing unless it is true, so
        /// CheckDBVersion must run first.
        /// </summary>
        public static bool UpdateRequired = false;
        /// <summary>
        /// Maps a column name to its type suffix; each suffix starts with a space so name and type
        /// join directly, e.g. "QSO_DOK" + " VARCHAR(50)".
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, string> reqColumns = new System.Collections.Generic.Dictionary<string, string>();
        /// <summary>
        /// Statements of the current step, run in the order they were added, so the version UPDATE
        /// is queued after the ALTER TABLE it records.
        /// </summary>
        private static System.Collections.Generic.List<string> sqlUpdateStrings = new System.Collections.Generic.List<string>();

        /// <summary>
        /// Comma-separated column definitions, built by GenerateReqString and consumed and cleared
        /// by AddAlterTableString.
        /// </summary>
        private static string reqString = string.Empty;

        /// <summary>
        /// Set when any statement of the current step fails; decides whether the step raises
        /// ActualDBversion.
        /// </summary>
        private static bool errorOccured = false;
        internal static void CheckDBVersion()
        {
            UpdateRequired = false;
            try
            {
                // The System table is read in full; the Access branch executes DB.cmd and the
                // MySQL branch executes DB.mySQLcmd.
                DB.Connect();
                DB.TableRead("System", "*");
                if (StaticData.DBType == "MSAccess")
                {
                    DB.reader = DB.cmd.ExecuteReader();
                    // Every row is read and each one overwrites the values, so with several rows
                    // the last one decides.
                    while(DB.reader.Read())
                    {
                        if (!(DB.reader["DataBaseVersion"] == System.DBNull.Value))
                        {
                            StaticData.ActualDBversion = Convert.ToInt32(DB.reader["DataBaseVersion"]);
                        }
                        else
                        {
                            System.Windows.MessageBox.Show("Can't check for Database Version.\nPlease contact the manufacturer!", MethodBase.GetCurrentMethod().ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                            // Shutdown does not stop this method; the loop and the version
                            // comparison below still run.
                            System.Windows.Application.Current.Shutdown();
                        }

                        if (!(DB.reader["StartCount"] == System.DBNull.Value))
                        {
                            StaticData.startCount = Convert.ToInt32(DB.reader["StartCount"]);
                        }
                        else
                        {
                            // A missing start count is taken as 1.
                            StaticData.startCount = 1;
                        }
                        if (!(DB.reader["AvailableProgramVersion"] == System.DBNull.Value))
                        {
                            StaticData.availableProgramVersion = Convert.ToString(DB.reader["AvailableProgramVersion"]);
                        }
                    }
                }
                if(StaticData.DBType == "MySQL")
                {
                    DB.mySQLreader = DB.mySQLcmd.ExecuteReader();
                    while(DB.mySQLreader.Read())
                    {
                        if (!(DB.mySQLreader["DataBaseVersion"] == System.DBNull.Value))
                        {
                            // The value passes through its string form before conversion, so any
                            // column type whose text is a whole number is accepted.
                            StaticData.ActualDBversion = Convert.ToInt32(Convert.ToString(DB.mySQLreader["DataBaseVersion"]));
                        }
                        else
                        {
                            System.Windows.MessageBox.Show("Can't check for Database Version.\nPlease contact the manufacturer!", MethodBase.GetCurrentMethod().ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                            System.Windows.Application.Current.Shutdown();
                        }

                        if (!(DB.mySQLreader["StartCount"] == System.DBNull.Value))
                        {
                            StaticData.startCount = Convert.ToInt32(DB.mySQLreader["StartCount"]);
                        }
                        else
                        {
                            StaticData.startCount = 1;
                        }
                        if (!(DB.mySQLreader["AvailableProgramVersion"] == System.DBNull.Value))
                        {
                            StaticData.availableProgramVersion = Convert.ToString(DB.mySQLreader["AvailableProgramVersion"]);
                        }
                    }
                }
                DB.CloseReader();
                DB.CloseCon();
            }
            catch (Exception)
            {
                // Any failure while reading, including a missing column or table, counts as
                // version 1, so the 1-to-2 step becomes the first candidate.
                StaticData.ActualDBversion = 1;
                DB.CloseReader();
                DB.CloseCon();
            }
            // Example: a stored version of 3 with 5 required gives UpdateRequired true; an equal
            // or higher stored version gives false.
            if (StaticData.ActualDBversion < StaticData.RequiredDBversion)
            {
                UpdateRequired = true;
            }
            else
            {
                UpdateRequired = false;
            }
        }

        /// <summary>
        /// Runs the version steps in ascending order within one call. Each block needs
        /// ActualDBversion to equal the version before it, and raises ActualDBversion only when all
        /// its statements succeed. A database at 3 with 5 required therefore goes through the
        /// 3-to-4 block and then the 4-to-5 block. A failed step leaves the version unchanged, so
        /// every later block is skipped.
        /// </summary>
        internal static void CheckRequiredFields()
        {
            if (UpdateRequired && StaticData.RequiredDBversion >= 1 && StaticData.ActualDBversion < 1)
            {
                sqlUpdateStrings.Clear();
                reqString = string.Empty;
                reqColumns.Clear();
                errorOccured = false;

                if (reqColumns.Count <= 0)
                {
                    StaticData.ActualDBversion = 1;
                    return;
                }
                CheckColumnsAlreadyExisting("Article");

                GenerateReqString();
                AddAlterTableString("Article");

                if (sqlUpdateStrings.Count <= 0)
                {
                    return;
                }
                else
                {
                    BackupACCDB.DatabaseUpdateCopy();
                    foreach (string s in sqlUpdateStrings)
                    {
                        if (!DoUpdate(s.ToString()))
                        {
                            errorOccured = true;
                            System.Windows.MessageBox.Show("Database Update failed during\n" + s.ToString(), MethodBase.GetCurrentMethod().ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        }
                    }
                    DB.CloseCon();
                    Log.Write(Log.Level.Application, "Database updated from V" + StaticData.ActualDBversion.ToString() + " to V" + StaticData.RequiredDBversion.ToString());

                    if (!errorOccured)
                    {
                        StaticData.ActualDBversion = 1;
                    }
                }
            }
            if (UpdateRequired && StaticData.RequiredDBversion >= 2 && StaticData.ActualDBversion == 1)
            {
                sqlUpdateStrings.Clear();
                reqString = string.Empty;
                reqColumns.Clear();
                errorOccured = false;
                // The column type differs by backend: Access takes YESNO, and MySQL takes BOOLEAN
                // with a default of FALSE.
                if (StaticData.DBType == "MSAccess")
                {
                    reqColumns.Add("IgnoreUserLogin", " YESNO");
                }
                else if (StaticData.DBType == "MySQL")
                {
                    reqColumns.Add("IgnoreUserLogin", " BOOLEAN DEFAULT FALSE");
                }
                // Drops IgnoreUserLogin from reqColumns if System already has it; if nothing
                // remains, no ALTER is queued and only the version UPDATE below runs.
                CheckColumnsAlreadyExisting("System");

                GenerateReqString();
                AddAlterTableString("System");

                // Queued last so the stored version is written only after the ALTER TABLE has been
                // tried.
                sqlUpdateStrings.Add("UPDATE System SET DataBaseVersion = 2;");

                // Called before any statement of the step runs.
                BackupACCDB.DatabaseUpdateCopy();
                // A failing statement is reported but does not stop the loop, so later statements,
                // including the version UPDATE, are still tried.
                foreach (string s in sqlUpdateStrings)
                {
                    if (!DoUpdate(s.ToString()))
                    {
                        errorOccured = true;
                        System.Windows.MessageBox.Show("Database Update failed during\n" + s.ToString(), MethodBase.GetCurrentMethod().ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                }
                DB.CloseCon();
                Log.Write(Log.Level.Application, "Database updated from V" + StaticData.ActualDBversion.ToString() + " to V" + StaticData.RequiredDBversion.ToString());
                if (!errorOccured)
                {
                    StaticData.ActualDBversion = 2;
                }
                else if (errorOccured)
                {
                    // On failure the in-memory version falls back to 1, and DB.DataUpdate is
                    // handed DataBaseVersion = 1 for the System table, because the queued version
                    // UPDATE may have run even though an earlier statement failed.
                    StaticData.ActualDBversion = 1;
                    DB.DataUpdate("System", "DataBaseVersion = 1");
                }
            }
            if (UpdateRequired && StaticData.RequiredDBversion >= 3 && StaticData.ActualDBversion == 2)
            {
                sqlUpdateStrings.Clear();
                reqString = string.Empty;
                reqColumns.Clear();
                errorOccured = false;

                // Only Access gets a statement here; on MySQL the queue stays empty, the loop runs
                // nothing and the step just records version 3.
                if (StaticData.DBType == "MSAccess")
                {
                    sqlUpdateStrings.Add("ALTER TABLE QSO ALTER COLUMN QSOCall TEXT(30);");
                }

                BackupACCDB.DatabaseUpdateCopy();
                foreach (string s in sqlUpdateStrings)
                {
                    if (!DoUpdate(s.ToString()))
                    {
                        errorOccured = true;
                        System.Windows.MessageBox.Show("Database Update failed during\n" + s.ToString(), MethodBase.GetCurrentMethod().ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                }
                DB.CloseCon();
                Log.Write(Log.Level.Application, "Database updated from V" + StaticData.ActualDBversion.ToString() + " to V" + StaticData.RequiredDBversion.ToString());
                if (!errorOccured)
                {
                    StaticData.ActualDBversion = 3;
                    // Unlike the other steps, this one queues no version UPDATE, so the new number
                    // is handed to DB.DataUpdate here once the statements have succeeded.
                    DB.DataUpdate("System", "DataBaseVersion = 3");
                    DB.CloseCon();
                }
                else if (errorOccured)
                {
                    StaticData.ActualDBversion = 2;
                    DB.DataUpdate("System", "DataBaseVersion = 2");
                    DB.CloseCon();
                }
            }
            if (UpdateRequired && StaticData.RequiredDBversion >= 4 && StaticData.ActualDBversion == 3)
            {
                sqlUpdateStrings.Clear();
                reqString = string.Empty;
                reqColumns.Clear();
                errorOccured = false;
                if (StaticData.DBType == "MSAccess")
                {
                    reqColumns.Add("HamQTHuserName", " TEXT(50)");
                    reqColumns.Add("HamQTHuserPW", " TEXT(50)");
                }
                else if (StaticData.DBType == "MySQL")
                {
                    reqColumns.Add("HamQTHuserName", " VARCHAR(50)");
                    reqColumns.Add("HamQTHuserPW", " VARCHAR(50)");
                }
                // This step covers two tables. The MyCallSign columns are checked and queued
                // first, and GenerateReqString empties reqColumns, so the QSO column added next
                // starts from an empty set.
                CheckColumnsAlreadyExisting("MyCallSign");

                GenerateReqString();
                AddAlterTableString("MyCallSign");

                if (StaticData.DBType == "MSAccess")
                {
                    reqColumns.Add("QSO_DOK", " TEXT(50)");
                }
                else if (StaticData.DBType == "MySQL")
                {
                    reqColumns.Add("QSO_DOK", " VARCHAR(50)");
                }
                CheckColumnsAlreadyExisting("QSO");

                GenerateReqString();
                AddAlterTableString("QSO");

                // Queued after both ALTER statements, so it runs last.
                sqlUpdateStrings.Add("UPDATE System SET DataBaseVersion = 4;");

                BackupACCDB.DatabaseUpdateCopy();
                foreach (string s in sqlUpdateStrings)
                {
                    if (!DoUpdate(s.ToString()))
                    {
                        errorOccured = true;
                        System.Windows.MessageBox.Show("Database Update failed during\n" + s.ToString(), MethodBase.GetCurrentMethod().ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                }
                DB.CloseCon();
                Log.Write(Log.Level.Application, "Database updated from V" + StaticData.ActualDBversion.ToString() + " to V" + StaticData.RequiredDBversion.ToString());
                if (!errorOccured)
                {
                    StaticData.ActualDBversion = 4;
                }
                else if (errorOccured)
                {
                    // The same fallback as in the earlier steps, here to 3.
                    StaticData.ActualDBversion = 3;
                    DB.DataUpdate("System", "DataBaseVersion = 3");
                }
            }
            if (UpdateRequired && StaticData.RequiredDBversion >= 5 && StaticData.ActualDBversion == 4)
            {
                sqlUpdateStrings.Clear();
                reqString = string.Empty;
                reqColumns.Clear();
                errorOccured = false;
                // Access uses NUMBER for the two numeric columns and MySQL uses SMALLINT
                // defaulting to 0; the text columns map TEXT(n) to VARCHAR(n).
                if (StaticData.DBType == "MSAccess")
                {
                    reqColumns.Add("QSO_Distr", " TEXT(10)");
                    reqColumns.Add("QSO_CQ", " NUMBER");
                    reqColumns.Add("QSO_ITU", " NUMBER");
                    reqColumns.Add("QSO_IOTA", " TEXT(50)");
                    reqColumns.Add("QSO_SOTA", " TEXT(50)");

                }
                else if (StaticData.DBType == "MySQL")
                {
                    reqColumns.Add("QSO_Distr", " VARCHAR(10)");
                    reqColumns.Add("QSO_CQ", " SMALLINT DEFAULT 0");
                    reqColumns.Add("QSO_ITU", " SMALLINT DEFAULT 0");
                    reqColumns.Add("QSO_IOTA", " VARCHAR(50)");
                    reqColumns.Add("QSO_SOTA", " VARCHAR(50)");
                }

                CheckColumnsAlreadyExisting("QSO");

                GenerateReqString();
                // This queues a single ALTER TABLE QSO statement that lists only the columns still
                // missing; if all five exist, nothing is queued and only the version UPDATE runs.
                AddAlterTableString("QSO");

                sqlUpdateStrings.Add("UPDATE System SET DataBaseVersion = 5;");

                BackupACCDB.DatabaseUpdateCopy();
                foreach (string s in sqlUpdateStrings)
                {
                    if (!DoUpdate(s.ToString()))
                    {
                        errorOccured = true;
                        System.Windows.MessageBox.Show("Database Update failed during\n" + s.ToString(), MethodBase.GetCurrentMethod().ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                }
                DB.CloseCon();
                Log.Write(Log.Level.Application, "Database updated from V" + StaticData.ActualDBversion.ToString() + " to V" + StaticData.RequiredDBversion.ToString());
                if (!errorOccured)
                {
                    StaticData.ActualDBversion = 5;
                }
                else if (errorOccured)
                {
                    StaticData.ActualDBversion = 4;
                    DB.DataUpdate("System", "DataBaseVersion = 4");
                }
            }
            // A final close after all the steps, also reached when no block applied.
            DB.CloseCon();
        }
        /// <summary>
        /// Returns false only when an exception reaches this method.
        /// </summary>
        internal static bool DoUpdate(string updateString)
        {
            try
            {
                if (StaticData.DBType == "MSAccess")
                {
                    // On Access the connection is opened and closed around each statement, so the
                    // caller need not hold it open.
                    DB.con.Open();
                    DB.cmd.CommandText = updateString;
                    DB.cmd.ExecuteNonQuery();
                    DB.con.Close();
                }
                if (StaticData.DBType == "MySQL")
                {
                    // DoExecNonQ catches its own exceptions and signals them through a message box
                    // and MainWindow.gotError, so this path returns true after it.
                    DBMySQL.DoExecNonQ(updateString);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Called so the connection opened above is not left open when the statement threw.
                DB.CloseCon();
                System.Windows.MessageBox.Show(ex.Message, MethodBase.GetCurrentMethod().ToString());
                return false;
            }
        }

        /// <summary>
        /// Removes from reqColumns every name that already appears as a column of the table,
        /// leaving only the columns to add. The names come from the reader's field list, so they
        /// are known even when the table has no rows.
        /// </summary>
        private static bool CheckColumnsAlreadyExisting(string table)
        {
            try
            {
                DB.Connect();
                DB.TableRead(table, "*");
                if (StaticData.DBType == "MSAccess")
                {
                    DB.reader = DB.cmd.ExecuteReader();

                    for (int j = 0; j < DB.reader.FieldCount; j++)
                    {
                        foreach (System.Collections.Generic.KeyValuePair<string, string> reqs in reqColumns)
                        {
                            // The comparison is exact and case-sensitive, so a column whose name
                            // differs only in case stays in reqColumns.
                            if (DB.reader.GetName(j).ToString() == reqs.Key.ToString())
                            {
                                reqColumns.Remove(reqs.Key.ToString());
                                // The break right after Remove stops the foreach before its
                                // enumerator advances over the changed dictionary, which would
                                // throw.
                                break;
                            }
                        }
                    }
                }
                if(StaticData.DBType == "MySQL")
                {
                    DB.mySQLreader = DB.mySQLcmd.ExecuteReader();

                    for (int i = 0; i < DB.mySQLreader.FieldCount; i++)
                    {
                        foreach (System.Collections.Generic.KeyValuePair<string, string> reqs in reqColumns)
                        {
                            if (DB.mySQLreader.GetName(i).ToString() == reqs.Key.ToString())
                            {
                                reqColumns.Remove(reqs.Key.ToString());
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message + "\nPlease contact the support!", MethodBase.GetCurrentMethod().ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                // Shutdown returns to this code, so false is still returned to the caller.
                System.Windows.Application.Current.Shutdown();
                return false;
            }
            // Reached only on success; the reader is closed before the connection.
            DB.CloseReader();
            DB.CloseCon();
            return true;
        }

        private static void GenerateReqString()
        {
            try
            {
                foreach (System.Collections.Generic.KeyValuePair<string, string> reqs in reqColumns)
                {
                    // The first entry starts the list and later ones are joined with ", "; wanting
                    // HamQTHuserName and HamQTHuserPW on MySQL yields, for example,
                    // "HamQTHuserName VARCHAR(50), HamQTHuserPW VARCHAR(50)".
                    if (string.IsNullOrEmpty(reqString))
                    {
                        reqString = reqs.Key.ToString() + reqs.Value.ToString();
                    }
                    else
                    {
                        reqString = reqString + ", " + reqs.Key.ToString() + reqs.Value.ToString();
                    }
                }
                // Emptied so the next table in the same step starts from its own columns only.
                reqColumns.Clear();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message + "\nPlease contact the support!", MethodBase.GetCurrentMethod().ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                System.Windows.Application.Current.Shutdown();
            }
        }

        private static void AddAlterTableString(string table)
        {
            // An empty list means every wanted column already exists, so no statement is queued.
            if (string.IsNullOrEmpty(reqString))
            {
                return;
            }
            if (StaticData.DBType == "MSAccess")
            {
                //ALTER TABLE i ADD COLUMN SPC BYTE, Seg LONG;
                sqlUpdateStrings.Add("ALTER TABLE " + table + " ADD COLUMN " + reqString + ";");
            }
            if (StaticData.DBType == "MySQL")
            {
                //ALTER TABLE i ADD (SPC BYTE, Seg LONG);
                sqlUpdateStrings.Add("ALTER TABLE " + table + " ADD (" + reqString + ");");
            }
            // Reset so a later table's columns are not appended to this table's list.
            reqString = string.Empty;
        }
    }
}
