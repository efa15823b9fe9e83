/*
 * Fetches a DXCC entity list from a web page, parses it, and merges it into the DXCC database
 * table. FromWWW downloads the page, strips HTML tags and &nbsp; entities, and saves the text as
 * DXCC_update.txt in the working directory. ProcessDXCCrawData reads that file into newDXCCdic,
 * one entity per line keyed by prefix. updateDXCCdatabase then looks up each prefix and either
 * updates the matching rows or inserts a new one. The file and the static dictionary are the only
 * state passed between these steps, so each step works on whatever the previous one last left
 * there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace ValmeZo
{
    public static class GetDXCCdata
    {
        /// <summary>
        /// Keyed by prefix with the default case-sensitive string comparer. ProcessDXCCrawData
        /// fills it, and the update and insert methods read it.
        /// </summary>
        internal static Dictionary<string, DXCC> newDXCCdic = new Dictionary<string, DXCC>();

        public static async Task FromWWW(string url)
        {
            using (WebClient client = new WebClient())
            {
                // These ServicePointManager settings apply to the whole process, not just this
                // client, so later requests are also limited to TLS 1.2.
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                client.Encoding = Encoding.UTF8;
                string userAgentVersion = StaticData.programVersion;
                client.Headers[HttpRequestHeader.UserAgent] = ("ValmeZo/" + userAgentVersion);
                try
                {
                    // DownloadData blocks the calling thread. The only await in this method is the
                    // delay at the end, which is reached only after a successful download and
                    // write.
                    byte[] buf = client.DownloadData(url);
                    // The bytes are decoded as UTF-8, then every <...> tag and every &nbsp; is
                    // removed and the result trimmed; for example, "<td>3A</td>&nbsp;" leaves
                    // "3A". Other entities such as &amp; are kept as they are.
                    WriteFileFromWWWtoDisk(Regex.Replace(Encoding.UTF8.GetString(buf), @"<[^>]+>|&nbsp;", "").Trim());
                }
                catch (WebException webEx)
                {
                    System.Windows.MessageBox.Show(webEx.Message + "\n" + webEx.Status.ToString() + "\nURL: " + url, "WebException Error #GetDXCC001");
                    return;
                }
                catch (NotSupportedException notSupportedEx)
                {
                    System.Windows.MessageBox.Show(notSupportedEx.Message + "\nURL: " + url, "WebException Error #GetDXCC002");
                    return;
                }
            }
            await Task.Delay(51);
        }

        public static async Task ProcessDXCCrawData()
        {
            try
            {
                // Checked before clearing, so a missing file leaves newDXCCdic with its previous
                // content.
                if (!File.Exists("DXCC_update.txt"))
                {
                    System.Windows.MessageBox.Show("Error during updating DXCC entities.", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    await Task.Delay(35);
                    return;
                }
                // After this, the dictionary holds only entries from this file. An exception
                // part-way through leaves just the entries read so far.
                newDXCCdic.Clear();

                // read the update file
                FileInfo fil = new System.IO.FileInfo("DXCC_update.txt");
                using StreamReader fileRead = fil.OpenText();
                string line;
                while ((line = fileRead.ReadLine()) != null)
                {
                    // Each line needs at least nine fields. A shorter line makes lineContent[n]
                    // throw IndexOutOfRangeException, which the outer catch reports; reading stops
                    // there, so later lines are never loaded.
                    string[] lineContent = line.Split(StaticData.GetDXCCinfoSplitCharacter);
                    DXCC newDXCC = new DXCC();
                    newDXCC.DXCC_Prefix = lineContent[0];
                    // Apostrophes are dropped from the entity name.
                    newDXCC.DXCC_Entity = lineContent[1].Replace("\'", "");
                    newDXCC.DXCC_Continent = lineContent[2];
                    // A non-numeric UTC offset leaves DXCC_UTCdiff at the value a new DXCC starts
                    // with.
                    if (int.TryParse(lineContent[3], out int newDXCCutc))
                    { newDXCC.DXCC_UTCdiff = newDXCCutc; }
                    newDXCC.DXCC_Width = lineContent[4];
                    newDXCC.DXCC_Length = lineContent[5];
                    newDXCC.DXCC_ITU = lineContent[6];
                    newDXCC.DXCC_CQ = lineContent[7];
                    newDXCC.DXCC_Code = lineContent[8];
                    // Stamps the entry with the current user and local time. DXCC_CreatedBy and
                    // DXCC_Created are not set.
                    newDXCC.DXCC_ModifiedBy = StaticData.UserName;
                    newDXCC.DXCC_Modified = DateTime.Now;

                    // A prefix repeated in the file makes Add throw ArgumentException, which also
                    // stops reading at that line.
                    newDXCCdic.Add(newDXCC.DXCC_Prefix, newDXCC);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("File " + StaticData.GetDXCCinfoFrom + " could not be read!\n\n" + ex.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            await Task.Delay(35);
        }

        public static void WriteFileFromWWWtoDisk(string fileContent)
        {
            try
            {

                // A relative path, so the file in the current working directory is overwritten.
                // ProcessDXCCrawData reads the same name.
                File.WriteAllText("DXCC_update.txt", fileContent);
            }
            catch (Exception)
            {

                // Rethrown unchanged, so the caller receives the original exception with its stack
                // trace.
                throw;
            }
        }

        /// <summary>
        /// Connects once, then for each entry in newDXCCdic queries DXCC for its prefix and calls
        /// updateNewDXCC or insertNewDXCC.
        /// </summary>
        public static void updateDXCCdatabase()
        {
            bool anyData = false;       // If selected DXCC entity exist in the database it's true
            bool notFound = false;      // If selected DXCC entity not exist in the database it's true

            DB.Connect();

            foreach (KeyValuePair<string, DXCC> dxccEntity in newDXCCdic)
            {
                // Selects only DXCC_Prefix for rows with exactly this prefix. Escaping keeps a
                // quote inside the prefix from ending the literal.
                DB.TableRead("DXCC", "DXCC_Prefix", "DXCC_Prefix='" + EscapeSql(dxccEntity.Key) + "'");
                if (StaticData.DBType == "MSAccess")
                {
                    try
                    {
                        DB.reader = DB.cmd.ExecuteReader();
                    }
                    catch (Exception e)
                    {
                        string errorNumber = "#DXCCupdate001";
                        MessageBox.Show(e.Message + DB.errorMessagePleaseContactSupport + errorNumber, "Error reading database (" + errorNumber + ")", MessageBoxButton.OK, MessageBoxImage.Error);
                        Log.Write(Log.Level.Error, e.Message, e.ToString());
                        // A failed query returns from the whole method, so the remaining prefixes
                        // are neither updated nor inserted.
                        return;
                    }
                    while (DB.reader.Read())
                    {
                        try
                        {
                            if (DB.reader["DXCC_Prefix"] != System.DBNull.Value)
                            {
                                anyData = true;
                            }
                            else if (DB.reader["DXCC_Prefix"] == System.DBNull.Value)
                            {
                                notFound = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }

                if (StaticData.DBType == "MySQL")
                {
                    try
                    {
                        DB.mySQLreader = DB.mySQLcmd.ExecuteReader();
                    }
                    catch (Exception e)
                    {
                        string errorNumber = "#DXCCupdate002";
                        MessageBox.Show(e.Message + DB.errorMessagePleaseContactSupport + errorNumber, "Error reading database (" + errorNumber + ")", MessageBoxButton.OK, MessageBoxImage.Error);
                        Log.Write(Log.Level.Error, e.Message, e.ToString());
                        return;
                    }
                    while (DB.mySQLreader.Read())
                    {
                        try
                        {
                            if (DB.mySQLreader["DXCC_Prefix"] != System.DBNull.Value)
                            {
                                anyData = true;
                            }
                            else if (DB.mySQLreader["DXCC_Prefix"] == System.DBNull.Value)
                            {
                                notFound = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }

                // notFound is recomputed from anyData, overriding whatever the read loops set. Any
                // returned row with a non-null prefix means update, and no rows means insert: "DL"
                // found calls updateNewDXCC("DL"), while "XX" absent calls insertNewDXCC("XX").
                notFound = !anyData;
                if (anyData)
                {
                    updateNewDXCC(dxccEntity.Key);
                    // Both flags are reset so the next prefix starts from false.
                    anyData = false;
                }
                else if (notFound)
                {
                    insertNewDXCC(dxccEntity.Key);
                    notFound = false;
                }
            }
            DB.CloseCon();
        }

        internal static void updateNewDXCC(string prefix)
        {
            DB.CloseCon();

            string newDataValues = string.Empty;
            // newDXCCdic[prefix] throws KeyNotFoundException for an unknown prefix, and that is
            // outside the try below. The SET list begins like
            // DXCC_Entity='Germany',DXCC_Continent='EU' and covers every column except the prefix,
            // which is used in the WHERE clause, and the created fields.
            newDataValues = newDataValues + "DXCC_Entity='" + EscapeSql(newDXCCdic[prefix].DXCC_Entity) + "'";
            newDataValues = newDataValues + ",DXCC_Continent='" + EscapeSql(newDXCCdic[prefix].DXCC_Continent) + "'";
            // DXCC_UTCdiff is written as quoted text too. LoadFromDB reads back neither this
            // column nor DXCC_Width or DXCC_Length.
            newDataValues = newDataValues + ",DXCC_UTCdiff='" + newDXCCdic[prefix].DXCC_UTCdiff.ToString() + "'";
            newDataValues = newDataValues + ",DXCC_Width='" + EscapeSql(newDXCCdic[prefix].DXCC_Width) + "'";
            newDataValues = newDataValues + ",DXCC_Length='" + EscapeSql(newDXCCdic[prefix].DXCC_Length) + "'";
            newDataValues = newDataValues + ",DXCC_ITU='" + EscapeSql(newDXCCdic[prefix].DXCC_ITU) + "'";
            newDataValues = newDataValues + ",DXCC_CQ='" + EscapeSql(newDXCCdic[prefix].DXCC_CQ) + "'";
            newDataValues = newDataValues + ",DXCC_Code='" + EscapeSql(newDXCCdic[prefix].DXCC_Code) + "'";
            newDataValues = newDataValues + ",DXCC_ModifiedBy='" + EscapeSql(newDXCCdic[prefix].DXCC_ModifiedBy) + "'";
            // Same yyyy-MM-dd HH:mm:ss layout that Log uses for LogDate.
            newDataValues = newDataValues + ",DXCC_Modified='" + newDXCCdic[prefix].DXCC_Modified.ToString("yyyy-MM-dd HH:mm:ss") + "'";

            try
            {
                // Updates every row whose prefix matches. An error is shown and swallowed, so
                // updateDXCCdatabase moves on to the next prefix.
                DB.DataUpdate("DXCC", newDataValues, "DXCC_Prefix='" + EscapeSql(prefix) + "'");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        internal static void insertNewDXCC(string prefix)
        {
            DB.CloseCon();

            string columnsValues = string.Empty;
            // The column order here must match the value order built below, one value per column.
            columnsValues = "DXCC_Prefix";
            columnsValues = columnsValues + ", DXCC_Entity";
            columnsValues = columnsValues + ", DXCC_Continent";
            columnsValues = columnsValues + ", DXCC_UTCdiff";
            columnsValues = columnsValues + ", DXCC_Width";
            columnsValues = columnsValues + ", DXCC_Length";
            columnsValues = columnsValues + ", DXCC_ITU";
            columnsValues = columnsValues + ", DXCC_CQ";
            columnsValues = columnsValues + ", DXCC_Code";
            columnsValues = columnsValues + ", DXCC_ModifiedBy";
            columnsValues = columnsValues + ", DXCC_Modified";

            // Dictionary keys are unique, so this filter yields at most one entry. A prefix not in
            // newDXCCdic inserts nothing.
            foreach (KeyValuePair<string, DXCC> dxccEntity in newDXCCdic.Where(x => x.Key == prefix))
            {
                string dataValues = string.Empty;

                dataValues = dataValues + "'" + EscapeSql(dxccEntity.Value.DXCC_Prefix) + "'";
                dataValues = dataValues + ", '" + EscapeSql(dxccEntity.Value.DXCC_Entity) + "'";
                dataValues = dataValues + ", '" + EscapeSql(dxccEntity.Value.DXCC_Continent) + "'";
                dataValues = dataValues + ", '" + dxccEntity.Value.DXCC_UTCdiff.ToString() + "'";
                dataValues = dataValues + ", '" + EscapeSql(dxccEntity.Value.DXCC_Width) + "'";
                dataValues = dataValues + ", '" + EscapeSql(dxccEntity.Value.DXCC_Length) + "'";
                dataValues = dataValues + ", '" + EscapeSql(dxccEntity.Value.DXCC_ITU) + "'";
                dataValues = dataValues + ", '" + EscapeSql(dxccEntity.Value.DXCC_CQ) + "'";
                dataValues = dataValues + ", '" + EscapeSql(dxccEntity.Value.DXCC_Code) + "'";
                dataValues = dataValues + ", '" + EscapeSql(dxccEntity.Value.DXCC_ModifiedBy) + "'";
                dataValues = dataValues + ", '" + dxccEntity.Value.DXCC_Modified.ToString("yyyy-MM-dd HH:mm:ss") + "'";

                try
                {
                    // An error is shown and swallowed, and the caller's loop continues with the
                    // next prefix.
                    DB.DataInsert("DXCC", columnsValues, dataValues);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        // Escapes a value for use inside a quoted SQL string literal.
        private static string EscapeSql(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // Same rules as Log.EscapeSql: quotes are doubled for every database, and backslashes
            // are doubled only for MySQL.
            string escaped = value.Replace("'", "''");
            if (StaticData.DBType == "MySQL")
            {
                escaped = escaped.Replace("\\", "\\\\");
            }
            return escaped;
        }
    }
}
