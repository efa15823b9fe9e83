/*
 * Loads every row of the DXCC table into the static DXCCCol dictionary, keyed by row ID, replacing
 * whatever it held before. LoadFromDB opens the shared DB connection and has DB prepare a
 * select-all on the table. It then executes that query with the Access reader or the MySQL reader,
 * chosen by StaticData.DBType, and maps each column, substituting empty strings, 0 or
 * DateTime.MinValue for NULLs. A failure to execute the query ends the load, while a failure on
 * one row skips only that row. Row errors in the MySQL branch are collected in logExMessage and
 * logExFulltext and written to the log once, after the reader and connection are closed.
 */
using System.Collections.Generic;
using System.Windows;

namespace ValmeZo
{
    static class DXCCHandler
    {
        public static List<string> DXCC_RawLine = new List<string>();
        /// <summary>
        /// Keyed by DXCC_ID. A second row with the same ID makes Add throw, and the per-row catch
        /// turns that into a message box and a skipped row. Rows whose ID is NULL all map to key 0,
        /// so only the first of them is kept.
        /// </summary>
        public static Dictionary<long, DXCC> DXCCCol = new Dictionary<long, DXCC>();
        /// <summary>
        /// Accumulates one newline-terminated line per failed MySQL row during LoadFromDB. It is
        /// emptied again after being written, so the next load starts empty whenever that write
        /// point is reached.
        /// </summary>
        public static string logExMessage;
        public static string logExFulltext;

        public static void LoadFromDB()
        {
            // Clearing first means an early return below leaves the collection empty rather than
            // holding rows from an earlier load.
            DXCCCol.Clear();
            DB.Connect();
            // The ExecuteReader calls below run DB.cmd or DB.mySQLcmd, so this call is expected to
            // have prepared them for SELECT * on DXCC.
            DB.TableRead("DXCC", "*");
            DXCC DXCCtemp;
            // The Access and MySQL branches are two independent checks of the same string. A
            // DBType matching neither reads nothing and leaves DXCCCol empty.
            if (StaticData.DBType == "MSAccess")
            {
                try
                {
                    DB.reader = DB.cmd.ExecuteReader();
                }
                catch (System.Exception e)
                {
                    string errorNumber = "#Mode001";
                    MessageBox.Show(e.Message + DB.errorMessagePleaseContactSupport + errorNumber, "Error reading database (" + errorNumber + ")", MessageBoxButton.OK, MessageBoxImage.Error);
                    Log.Write(Log.Level.Error, e.Message, e.ToString());
                    // Ends the load here with DXCCCol empty.
                    return;
                }
                while (DB.reader.Read())
                {
                    DXCCtemp = new DXCC();
                    // Everything from the first column read to the Add sits in one try. A single
                    // conversion failure, such as a DXCC_Created value that Convert.ToDateTime
                    // cannot parse, therefore discards the whole row and not just that field.
                    try
                    {
                        // Convert.ToInt64 and Convert.ToDateTime throw on DBNull, so each column
                        // is tested first and given a default: 0 for the ID, string.Empty for text
                        // and DateTime.MinValue for dates.
                        if (DB.reader["ID"] != System.DBNull.Value)
                        {
                            DXCCtemp.DXCC_ID = System.Convert.ToInt64(DB.reader["ID"]);
                        }
                        else
                        {
                            DXCCtemp.DXCC_ID = 0;
                        }
                        if (DB.reader["DXCC_Prefix"] != System.DBNull.Value)
                        {
                            DXCCtemp.DXCC_Prefix = System.Convert.ToString(DB.reader["DXCC_Prefix"]);
                        }
                        else
                        {
                            DXCCtemp.DXCC_Prefix = string.Empty;
                        }
                        if (DB.reader["DXCC_Entity"] != System.DBNull.Value)
                        {
                            DXCCtemp.DXCC_Entity = System.Convert.ToString(DB.reader["DXCC_Entity"]);
                        }
                        else
                        {
                            DXCCtemp.DXCC_Entity = string.Empty;
                        }
                        if (DB.reader["DXCC_Continent"] != System.DBNull.Value)
                        {
                            DXCCtemp.DXCC_Continent = System.Convert.ToString(DB.reader["DXCC_Continent"]);
                        }
                        else
                        {
                            DXCCtemp.DXCC_Continent = string.Empty;
                        }
                        if (DB.reader["DXCC_ITU"] != System.DBNull.Value)
                        {
                            DXCCtemp.DXCC_ITU = System.Convert.ToString(DB.reader["DXCC_ITU"]);
                        }
                        else
                        {
                            DXCCtemp.DXCC_ITU = string.Empty;
                        }
                        if (DB.reader["DXCC_CQ"] != System.DBNull.Value)
                        {
                            DXCCtemp.DXCC_CQ = System.Convert.ToString(DB.reader["DXCC_CQ"]);
                        }
                        else
                        {
                            DXCCtemp.DXCC_CQ = string.Empty;
                        }
                        if (DB.reader["DXCC_Code"] != System.DBNull.Value)
                        {
                            DXCCtemp.DXCC_Code = System.Convert.ToString(DB.reader["DXCC_Code"]);
                        }
                        else
                        {
                            DXCCtemp.DXCC_Code = string.Empty;
                        }
                        if (DB.reader["DXCC_CreatedBy"] != System.DBNull.Value)
                        {
                            DXCCtemp.DXCC_CreatedBy = System.Convert.ToString(DB.reader["DXCC_CreatedBy"]);
                        }
                        else
                        {
                            DXCCtemp.DXCC_CreatedBy = string.Empty;
                        }
                        if (DB.reader["DXCC_ModifiedBy"] != System.DBNull.Value)
                        {
                            DXCCtemp.DXCC_ModifiedBy = System.Convert.ToString(DB.reader["DXCC_ModifiedBy"]);
                        }
                        else
                        {
                            DXCCtemp.DXCC_ModifiedBy = string.Empty;
                        }
                        if (DB.reader["DXCC_Created"] != System.DBNull.Value)
                        {
                            DXCCtemp.DXCC_Created = System.Convert.ToDateTime(DB.reader["DXCC_Created"]);
                        }
                        else
                        {
                            // DateTime.MinValue marks a missing timestamp. Rows inserted by
                            // GetDXCCdata.insertNewDXCC set no DXCC_Created, so they read back
                            // with this value unless the database supplies one.
                            DXCCtemp.DXCC_Created = System.DateTime.MinValue;
                        }
                        if (DB.reader["DXCC_Modified"] != System.DBNull.Value)
                        {
                            DXCCtemp.DXCC_Modified = System.Convert.ToDateTime(DB.reader["DXCC_Modified"]);
                        }
                        else
                        {
                            DXCCtemp.DXCC_Modified = System.DateTime.MinValue;
                        }
                        // Added only after every field has converted, so a half-filled DXCC never
                        // enters the collection.
                        DXCCCol.Add(DXCCtemp.DXCC_ID, DXCCtemp);
                    }
                    catch (System.Exception e)
                    {
                        string errorNumber = "#Mode002";
                        // This Access-branch handler writes its log entry at once through local
                        // strings rather than the static fields, so nothing from it reaches the
                        // combined write at the end of the method.
                        string logExMessage = System.Reflection.MethodBase.GetCurrentMethod()?.ToString() + " (" + errorNumber + "): " + e.Message.ToString();
                        string logExFulltext = System.Reflection.MethodBase.GetCurrentMethod()?.ToString() + " (" + errorNumber + "): " + e.ToString();
                        Log.Write(Log.Level.Error, logExMessage, logExFulltext);
                        MessageBox.Show(e.Message + DB.errorMessagePleaseContactSupport + errorNumber, "Error reading database (" + errorNumber + ")", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            // Same column mapping and defaults as the Access branch, read through DB.mySQLreader.
            if (StaticData.DBType == "MySQL")
            {
                try
                {
                    // On failure this branch returns as well, so neither reader is closed by this
                    // method.
                    DB.mySQLreader = DB.mySQLcmd.ExecuteReader();
                }
                catch (System.Exception e)
                {
                    string errorNumber = "#Mode003";
                    MessageBox.Show(e.Message + DB.errorMessagePleaseContactSupport + errorNumber, "Error reading database (" + errorNumber + ")", MessageBoxButton.OK, MessageBoxImage.Error);
                    Log.Write(Log.Level.Error, e.Message, e.ToString());
                    return;
                }
                while (DB.mySQLreader.Read())
                {
                    DXCCtemp = new DXCC();
                    try
                    {
                        if (DB.mySQLreader["ID"] != System.DBNull.Value)
                        {
                            DXCCtemp.DXCC_ID = System.Convert.ToInt64(DB.mySQLreader["ID"]);
                        }
                        else
                        {
                            DXCCtemp.DXCC_ID = 0;
                        }
                        if (DB.mySQLreader["DXCC_Prefix"] != System.DBNull.Value)
                        {
                            DXCCtemp.DXCC_Prefix = System.Convert.ToString(DB.mySQLreader["DXCC_Prefix"]);
                        }
                        else
                        {
                            DXCCtemp.DXCC_Prefix = string.Empty;
                        }
                        if (DB.mySQLreader["DXCC_Entity"] != System.DBNull.Value)
                        {
                            DXCCtemp.DXCC_Entity = System.Convert.ToString(DB.mySQLreader["DXCC_Entity"]);
                        }
                        else
                        {
                            DXCCtemp.DXCC_Entity = string.Empty;
                        }
                        if (DB.mySQLreader["DXCC_Continent"] != System.DBNull.Value)
                        {
                            DXCCtemp.DXCC_Continent = System.Convert.ToString(DB.mySQLreader["DXCC_Continent"]);
                        }
                        else
                        {
                            DXCCtemp.DXCC_Continent = string.Empty;
                        }
                        if (DB.mySQLreader["DXCC_ITU"] != System.DBNull.Value)
                        {
                            DXCCtemp.DXCC_ITU = System.Convert.ToString(DB.mySQLreader["DXCC_ITU"]);
                        }
                        else
                        {
                            DXCCtemp.DXCC_ITU = string.Empty;
                        }
                        if (DB.mySQLreader["DXCC_CQ"] != System.DBNull.Value)
                        {
                            DXCCtemp.DXCC_CQ = System.Convert.ToString(DB.mySQLreader["DXCC_CQ"]);
                        }
                        else
                        {
                            DXCCtemp.DXCC_CQ = string.Empty;
                        }
                        if (DB.mySQLreader["DXCC_Code"] != System.DBNull.Value)
                        {
                            DXCCtemp.DXCC_Code = System.Convert.ToString(DB.mySQLreader["DXCC_Code"]);
                        }
                        else
                        {
                            DXCCtemp.DXCC_Code = string.Empty;
                        }
                        if (DB.mySQLreader["DXCC_CreatedBy"] != System.DBNull.Value)
                        {
                            DXCCtemp.DXCC_CreatedBy = System.Convert.ToString(DB.mySQLreader["DXCC_CreatedBy"]);
                        }
                        else
                        {
                            DXCCtemp.DXCC_CreatedBy = string.Empty;
                        }
                        if (DB.mySQLreader["DXCC_ModifiedBy"] != System.DBNull.Value)
                        {
                            DXCCtemp.DXCC_ModifiedBy = System.Convert.ToString(DB.mySQLreader["DXCC_ModifiedBy"]);
                        }
                        else
                        {
                            DXCCtemp.DXCC_ModifiedBy = string.Empty;
                        }
                        if (DB.mySQLreader["DXCC_Created"] != System.DBNull.Value)
                        {
                            DXCCtemp.DXCC_Created = System.Convert.ToDateTime(DB.mySQLreader["DXCC_Created"]);
                        }
                        else
                        {
                            DXCCtemp.DXCC_Created = System.DateTime.MinValue;
                        }
                        if (DB.mySQLreader["DXCC_Modified"] != System.DBNull.Value)
                        {
                            DXCCtemp.DXCC_Modified = System.Convert.ToDateTime(DB.mySQLreader["DXCC_Modified"]);
                        }
                        else
                        {
                            DXCCtemp.DXCC_Modified = System.DateTime.MinValue;
                        }
                        DXCCCol.Add(DXCCtemp.DXCC_ID, DXCCtemp);
                    }
                    catch (System.Exception e)
                    {
                        string errorNumber = "#Mode004";
                        // Appended with a trailing newline instead of being logged at once.
                        // Several failed rows then produce a single log entry after the loop, and
                        // Log.Write, which itself calls DB.CloseCon, is held back until the reader
                        // has been drained.
                        logExMessage += System.Reflection.MethodBase.GetCurrentMethod()?.ToString() + " (" + errorNumber + "): " + e.Message.ToString() + "\n";
                        logExFulltext += System.Reflection.MethodBase.GetCurrentMethod()?.ToString() + " (" + errorNumber + "): " + e.ToString() + "\n";
                        MessageBox.Show(e.Message + DB.errorMessagePleaseContactSupport + errorNumber, "Error reading database (" + errorNumber + ")", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }

            // The reader is closed before the connection it reads from.
            DB.CloseReader();
            DB.CloseCon();

            // If Log/debug message has been stored during method call, write it to log.
            if (!string.IsNullOrWhiteSpace(logExMessage))
            {
                // Writes the collected MySQL row errors as one Error entry; for example, two
                // failed rows give two newline-separated lines in both texts. Both fields are then
                // cleared so the next load does not log them again.
                Log.Write(Log.Level.Error, logExMessage, logExFulltext);
                logExMessage = string.Empty;
                logExFulltext = string.Empty;
            }
        }
    }
}
