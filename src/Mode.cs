using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Reflection;
using System.Windows;

namespace ValmeZo
{
    /// <summary>
    /// One row of the Modes table.
    /// </summary>
    class Mode
    {
        public Mode()
        {
        }

        public long ModeID { get; set; }
        public string ModeName { get; set; }
        public bool ModeIsActive { get; set; }
        public bool ModeIsPreSelected { get; set; }
    }

    static class ModeHandler
    {
        /// <summary>
        /// ModeCol holds only active modes, FullModeCol all of them. Both are keyed by ModeID and
        /// share the same Mode instances.
        /// </summary>
        public static Dictionary<long, Mode> ModeCol = new Dictionary<long, Mode>();
        public static Dictionary<long, Mode> FullModeCol = new Dictionary<long, Mode>();
        public static string logExMessage;
        public static string logExFulltext;
        
        public static void LoadFromDB()
        {
            // Cleared first so that reloading replaces rather than appends.
            ModeCol.Clear();
            FullModeCol.Clear();
            DB.Connect();
            DB.TableRead("Modes", "*");
            Mode mode;
            if (StaticData.DBType == "MSAccess")
            {
                try
                {
                    DB.reader = DB.cmd.ExecuteReader();
                }
                catch (Exception ex)
                {
                    string errNum = "#Mode001";
                    System.Windows.MessageBox.Show(ex.Message + DB.errorMessagePleaseContactSupport + errNum,
                        "Error reading database (" + errNum + ")",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    Log.Write(Log.Level.Error, ex.Message, ex.ToString());
                    return;
                };
                while (DB.reader.Read())
                {
                    mode = new Mode();
                    try
                    {
                        // A null ID becomes 0, a null active flag counts as active, and a null
                        // preselect flag counts as not preselected.
                        if (DB.reader["ID"] != DBNull.Value) { mode.ModeID = Convert.ToInt64(DB.reader["ID"]); } else { mode.ModeID = 0; };
                        if (DB.reader["Mode"] != DBNull.Value) { mode.ModeName = Convert.ToString(DB.reader["Mode"]); } else { mode.ModeName = string.Empty; };
                        if (DB.reader["ModeIsActive"] != DBNull.Value) { mode.ModeIsActive = Convert.ToBoolean(DB.reader["ModeIsActive"]); } else { mode.ModeIsActive = true; };
                        if (DB.reader["ModeIsPreSelected"] != DBNull.Value) { mode.ModeIsPreSelected = Convert.ToBoolean(DB.reader["ModeIsPreSelected"]); } else { mode.ModeIsPreSelected = false; };                       
                    }
                    catch (Exception ex)
                    {
                        string errNum = "#Mode002";
                        string logMessage = MethodBase.GetCurrentMethod()?.ToString() + " (" + errNum + "): " + ex.Message.ToString();
                        string logFulltext = MethodBase.GetCurrentMethod()?.ToString() + " (" + errNum + "): " + ex.ToString();
                        Log.Write(Log.Level.Error, logMessage, logFulltext);
                        System.Windows.MessageBox.Show(ex.Message + DB.errorMessagePleaseContactSupport + errNum,
                            "Error reading database (" + errNum + ")",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        // The faulty row is skipped, and each failing row shows its own message
                        // box.
                        continue;
                    };

                    if (mode.ModeIsActive)
                    {
                        // Dictionary.Add throws on a repeated ModeID, e.g. two rows with a null
                        // ID, which both map to 0. In this branch that is outside the try, so the
                        // exception leaves the method.
                        ModeCol.Add(mode.ModeID, mode);
                    };
                    FullModeCol.Add(mode.ModeID, mode);
                }
            };

            if (StaticData.DBType == "MySQL")
            {
                try
                {
                    DB.mySQLreader = DB.mySQLcmd.ExecuteReader();
                }
                catch (Exception ex)
                {
                    string errNum = "#Mode003";
                    System.Windows.MessageBox.Show(ex.Message + DB.errorMessagePleaseContactSupport + errNum,
                        "Error reading database (" + errNum + ")",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    Log.Write(Log.Level.Error, ex.Message, ex.ToString());
                    return;
                };
                while (DB.mySQLreader.Read())
                {
                    mode = new Mode();
                    try
                    {
                        if (DB.mySQLreader["ID"] != DBNull.Value) { mode.ModeID = Convert.ToInt64(DB.mySQLreader["ID"]); } else { mode.ModeID = 0; };
                        if (DB.mySQLreader["Mode"] != DBNull.Value) { mode.ModeName = Convert.ToString(DB.mySQLreader["Mode"]); } else { mode.ModeName = string.Empty; };
                        if (DB.mySQLreader["ModeIsActive"] != DBNull.Value) { mode.ModeIsActive = Convert.ToBoolean(DB.mySQLreader["ModeIsActive"]); } else { mode.ModeIsActive = true; };
                        if (DB.mySQLreader["ModeIsPreSelected"] != DBNull.Value) { mode.ModeIsPreSelected = Convert.ToBoolean(DB.mySQLreader["ModeIsPreSelected"]); } else { mode.ModeIsPreSelected = false; };

                        if (mode.ModeIsActive)
                        {
                            // Here a repeated ModeID throws inside the try, so that row is
                            // reported and skipped.
                            ModeCol.Add(mode.ModeID, mode);
                        };
                        FullModeCol.Add(mode.ModeID, mode);
                    }
                    catch (Exception ex)
                    {
                        string errNum = "#Mode004";
                        // MySQL row errors are collected and written to the log once, after the
                        // connection is closed.
                        logExMessage += MethodBase.GetCurrentMethod()?.ToString() + " (" + errNum + "): " + ex.Message.ToString() + "\n";
                        logExFulltext += MethodBase.GetCurrentMethod()?.ToString() + " (" + errNum + "): " + ex.ToString() + "\n";
                        System.Windows.MessageBox.Show(ex.Message + DB.errorMessagePleaseContactSupport + errNum,
                            "Error reading database (" + errNum + ")",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                    };
                }
            };
            DB.CloseReader();
            DB.CloseCon();
            if(!string.IsNullOrWhiteSpace(logExMessage))
            {
                Log.Write(Log.Level.Error, logExMessage, logExFulltext);
                // Reset so the next load does not log these errors again.
                logExMessage = string.Empty;
                logExFulltext = string.Empty;
            };
        }
    }
}
