/*
 * Writes entries into the database Log table through DB.DataInsert, building the column list and a
 * quoted values string by hand. Each Write overload stamps the current local time as yyyy-MM-dd
 * HH:mm:ss along with StaticData.UserName and the level name, and passes the free text through
 * EscapeSql. DB.CloseCon is called before and after the insert and again in finally. A failed
 * insert is shown in a Windows Forms message box instead of being thrown, and every overload
 * returns true whether or not the insert succeeded.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using ValmeZo;

namespace ValmeZo
{
    internal static class Log
    {
        /// <summary>
        /// Stored by name through ToString, so Level.Error is written to LogLevelText as "Error".
        /// </summary>
        public enum Level
        { DevMess, Application, Log, Warning, Error, Critical, }

        #region writeToLogTable
        /// <summary>
        /// Leaves the LogTextLong column out of the insert.
        /// </summary>
        public static bool Write(Level level, string shortLogText)
        {
            string columns = "LogDate, LogUser, LogTextShort, LogLevelText";
            string values = "'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + EscapeSql(StaticData.UserName) + "','" + EscapeSql(shortLogText) + "','" + level.ToString() + "'";
            try
            {
                DB.CloseCon();
                DB.DataInsert("Log", columns, values);
                DB.CloseCon();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Error while writing log!\n" + MethodBase.GetCurrentMethod()?.ToString() + ": " + ex.Message, "Logging error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                DB.CloseCon();
            }
            finally
            {
                DB.CloseCon();
            }
            return true;
        }

        public static bool Write(Level level, string shortText, string longText)
        {
            string columns = "LogDate, LogUser, LogTextShort, LogTextLong, LogLevelText";
            string values = "'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + EscapeSql(StaticData.UserName) + "','" + EscapeSql(shortText) + "','" + EscapeSql(longText) + "','" + level.ToString() + "'";
            try
            {
                DB.CloseCon();
                DB.DataInsert("Log", columns, values);
                DB.CloseCon();
            }
            catch (System.Exception ex)
            {
                DB.CloseCon();
                MessageBox.Show("Error while writing log!\n" + MethodBase.GetCurrentMethod()?.ToString() + ": " + ex.Message, "Logging error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DB.CloseCon();
            }
            return true;
        }

        public static bool Write(Level level, string shortText, string longText, string optionalText)
        {
            string columns = "LogDate, LogUser, LogTextShort, LogTextLong, LogLevelText";
            // The short and long texts are joined into LogTextShort, and optionalText goes into
            // LogTextLong; for example, ("Save", "timeout", "trace") stores "Save: timeout" and
            // "trace".
            string values = "'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + EscapeSql(StaticData.UserName) + "','" + EscapeSql(shortText + ": " + longText) + "','" + EscapeSql(optionalText) + "','" + level.ToString() + "'";
            try
            {
                DB.CloseCon();
                DB.DataInsert("Log", columns, values);
                DB.CloseCon();
            }
            catch (System.Exception ex)
            {
                DB.CloseCon();
                MessageBox.Show("Error while writing log!\n" + MethodBase.GetCurrentMethod()?.ToString() + ": " + ex.Message, "Logging error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DB.CloseCon();
            }
            return true;
        }

        // Escapes a value for use inside a quoted SQL string literal.
        private static string EscapeSql(string value)
        {
            // Null or empty input comes back unchanged. A null concatenated into the values string
            // adds nothing, giving the literal ''.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // Quotes are doubled for every database type, so O'Neil becomes O''Neil.
            string escaped = value.Replace("'", "''");
            if (StaticData.DBType == "MySQL")
            {
                // Only for MySQL, where a backslash inside a string literal starts an escape
                // sequence. It runs after the quote step, so C:\log becomes C:\\log.
                escaped = escaped.Replace("\\", "\\\\");
            }
            return escaped;
        }
        #endregion

        #region readFromLogTable
        public static bool Read()
        {
            return true;
        }

        public static bool ListAllEntries()
        {
            return true;
        }

        public static bool ListLogEntries()
        {
            return true;
        }

        public static bool ListWarningEntries()
        {
            return true;
        }

        public static bool ListErrorEntries()
        {
            return true;
        }

        public static bool ListCriticalEntries()
        {
            return true;
        }
        #endregion
    }
}
