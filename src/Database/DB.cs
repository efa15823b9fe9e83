/*
 * Reads and writes the program's database through one shared connection per backend, MS Access via
 * OleDb or MySQL, choosing the branch on each call by comparing StaticData.DBType with "MSAccess"
 * or "MySQL". SQL text is built by joining caller-supplied table names, column lists, conditions
 * and values verbatim. Reads follow a fixed order: Connect closes the connection and sets the
 * connection string, a TableRead or TableReadSorted overload opens it and sets the command text, a
 * caller such as FillGrid or GenerateFullQSOList runs ExecuteReader, and CloseReader then CloseCon
 * release everything. Results go into shared static state: the QSO collections, dtTable, logTable,
 * UserLogin and fields of StaticData. Most catch blocks show a message box carrying a #DBnnn code
 * unique to that site and write the same code to Log.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using MySql.Data.MySqlClient;
using static System.Reflection.MethodBase;
using static System.Reflection.MethodInfo;
using static ValmeZo.MainWindow;
using static ValmeZo.QSO;

namespace ValmeZo;

/// <summary>
/// All members are static, so every caller shares the same connections, commands, readers and
/// result tables. With one reader field per backend, a method that starts a new read replaces the
/// stored reader, and a read has to end with CloseReader and CloseCon before the next operation
/// opens the connection again.
/// </summary>
internal static class DB
{
    /// <summary>
    /// Goes between ex.Message and the call site's code in error dialogs, so a dialog shows the
    /// exception text, these contact lines, then a code such as #DB021 that ties the report to one
    /// catch block.
    /// </summary>
    internal static string errorMessagePleaseContactSupport =
      "\n Please contact support@logbook.example by mail" +
      "\n and send this error Message" +
      "\n as well as the error Number: ";

    /// <summary>
    /// Connect binds cmd to con, and every Access method sets cmd.CommandText on this one object,
    /// so each query replaces the text of the one before it.
    /// </summary>
    internal static OleDbConnection con = new();
    internal static OleDbCommand cmd = new();
    /// <summary>
    /// MySQL counterparts of con and cmd, bound together in Connect and reused in the same way by
    /// every MySQL branch.
    /// </summary>
    internal static MySqlConnection mySQLcon = new();
    internal static MySqlCommand mySQLcmd = new();
    /// <summary>
    /// Holds the Access reader from the most recent ExecuteReader; it stays null until the first
    /// read, which is why CloseReader checks for null. ReadField reads the current row of this
    /// reader after OpenReader.
    /// </summary>
    internal static OleDbDataReader reader;
    /// <summary>
    /// MySQL counterpart of reader, set by each MySQL ExecuteReader call and closed by CloseReader.
    /// </summary>
    internal static MySqlDataReader mySQLreader;
    internal static List<string> DataList = [];
    /// <summary>
    /// Cleared at the start of GenerateQSOshortList.
    /// </summary>
    internal static List<int> Nr = [];
    internal static List<string> LogColumnName = [];
    /// <summary>
    /// Target of every FillGrid overload. DataTable.Load adds the loaded rows to what the table
    /// already holds, and nothing in this class clears it, so the caller decides whether to clear
    /// it before refilling.
    /// </summary>
    internal static DataTable dtTable = new();
    /// <summary>
    /// Target of both GenerateLogViewGrid overloads, filled with DataTable.Load in the same way as
    /// dtTable and also not cleared here.
    /// </summary>
    internal static DataTable logTable = new();
    /// <summary>
    /// Filled by GetUserData with one entry, user name to password, for each row whose UserIsActive
    /// text equals "yes"; it is cleared at the start of every GetUserData call.
    /// </summary>
    internal static Dictionary<string, string> UserLogin = [];
    internal static Dictionary<string, string> loggedInUser = [];
    /// <summary>
    /// This dictionary and the four typed ones after it are cleared at the end of every DataInsert
    /// call for both backends, whether or not the insert succeeded.
    /// </summary>
    internal static Dictionary<string, string> DataInsertStrings = [];
    internal static Dictionary<string, int> DataInsertIntegers = [];
    internal static Dictionary<string, double> DataInsertDoubles = [];
    internal static Dictionary<string, long> DataInsertLongs = [];
    internal static Dictionary<string, bool> DataInsertBool = [];
    public static QSO newQSO;
    /// <summary>
    /// GetUserData assigns a new User for each active row it reads, so after the loop this holds
    /// the last active row returned by the query.
    /// </summary>
    public static User weHaveAUser;
    /// <summary>
    /// In the Access write paths this receives the row count from ExecuteNonQuery and is set back
    /// to 0 on the next line, so outside those few lines it holds 0.
    /// </summary>
    private static int dataCount = 0;
    /// <summary>
    /// The short and full error texts built in catch blocks as method signature, code and message.
    /// The FillGrid, GenerateLogViewGrid and GenerateFullQSOList methods write them to Log after
    /// closing and then reset them to empty; the TableRead and TableReadSorted catch blocks log
    /// them straight away and leave them set.
    /// </summary>
    private static string logExMessage = string.Empty;
    private static string logExFulltext = string.Empty;
    public static bool UpdateRequired = false;
    public static string RequiredDBversion { get; set; }
    public static string SQLupdateDBstring { get; set; }
    public static int NoOfItems { get; set; }
    public static string CstNumber { get; set; }
    public static string DtArticles { get; set; }

    /// <summary>
    /// Connect to Database
    /// </summary>
    internal static void Connect()
    {
        // Closing first means the Open in the TableRead call that follows starts from a closed
        // connection, because opening a connection that is already open throws. The connection
        // string is also replaced only after this close.
        CloseCon();
        // The comparison is exact and case-sensitive; a DBType that equals neither "MSAccess" nor
        // "MySQL" leaves both connection strings as they were.
        if (StaticData.DBType == "MSAccess")
        {
            // No separator is added between the provider and "Data Source=", so
            // StaticData.providerString has to end with its own semicolon; for example a provider
            // text "P;" and a data source "C:\\x.accdb" give "Provider=P;Data Source=C:\\x.accdb".
            con.ConnectionString = "Provider=" + StaticData.providerString +
                "Data Source="
              + StaticData.dataSourceString;
            cmd.Connection = con;
        }

        if (StaticData.DBType == "MySQL")
        {
            // A null or empty port falls back to 3306, the standard MySQL port, and the default is
            // written back into StaticData so later code that reads the port sees it too.
            if (string.IsNullOrEmpty(StaticData.mySQLdbServerPort))
            {
                StaticData.mySQLdbServerPort = "3306";
            }

            // Server, database, user name and password are each wrapped in double quotes so values
            // with spaces or semicolons stay one token in the string; the port is numeric and goes
            // in bare. SslMode=Preferred asks the MySQL connector for an encrypted link and lets
            // it fall back to an unencrypted one when the server offers no TLS.
            mySQLcon.ConnectionString =
                "Server=\"" + StaticData.mySQLdbServer + "\";" +
                "Port= " + StaticData.mySQLdbServerPort + ";" +
                "Database=\"" + StaticData.mySQLdbName + "\";" +
                "Uid=\"" + StaticData.dbUserName + "\";" +
                "Pwd=\"" + StaticData.dbUserPw + "\";" +
                "SslMode=Preferred;";
            // Binding the command here lets the read and write methods use mySQLcmd without
            // touching the connection object themselves.
            mySQLcmd.Connection = mySQLcon;
        }
    }

    /// <summary>
    /// Reads the specified TableName with selectPattern sorted and Limited
    /// </summary>
    /// <param   name="tableName">
    /// Tablename
    /// </param>
    /// <param   name="selectPattern">
    /// Selektpattern
    /// </param>
    /// <param   name="sortingOrder">
    /// Sortingorder
    /// </param>
    /// <param   name="howManyLines">
    /// the n first lines
    /// </param>
    internal static void TableReadSorted(
      string tableName,
      string selectPattern,
      string sortingOrder,
      int howManyLines)
    {
        // Opens the connection and stores the query text but runs nothing; the caller then calls
        // ExecuteReader on cmd or mySQLcmd. Connect must have run first so the connection is
        // closed and has a connection string, otherwise Open throws and the catch below shows
        // #DB021.
        try
        {
            if (StaticData.DBType == "MSAccess")
            {
                con.Open();
                // Access limits rows with TOP before the column list, for example (Log, *, LogDate
                // DESC, 15) gives "SELECT TOP 15 * FROM Log ORDER BY LogDate DESC".
                cmd.CommandText = "SELECT TOP "
                              + howManyLines.ToString() + " " +
                              selectPattern
                              + " FROM " + tableName + " ORDER BY " +
                              sortingOrder;
            }

            // MySQL has no TOP, so the same limit goes at the end as LIMIT; the example above
            // becomes "SELECT * FROM Log ORDER BY LogDate DESC LIMIT 15".
            if (StaticData.DBType == "MySQL")
            {
                mySQLcon.Open();
                mySQLcmd.CommandText = "SELECT "
                                       + selectPattern + " FROM " +
                                       tableName
                                       + " ORDER BY " + sortingOrder + " LIMIT "
                                       + howManyLines.ToString();
            }
        }
        catch (Exception ex)
        {
            string myErrorCode = "#DB021";
            // GetCurrentMethod inside the catch still returns this method, and its ToString gives
            // the return type and parameter types, for example "Void
            // TableReadSorted(System.String, System.String, System.String, Int32)", so the log
            // line names the overload that failed.
            logExMessage = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                           "): " + ex.Message.ToString();
            logExFulltext = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                            "): " + ex.ToString();
            // The dialog blocks until the user clicks OK; only then is the error written to Log,
            // and the method returns normally, leaving the caller to find out about the failure
            // from its own ExecuteReader call.
            System.Windows.MessageBox.Show(
              ex.Message + errorMessagePleaseContactSupport + myErrorCode,
              "Error reading table " + tableName + " (" + myErrorCode + ")",
              System.Windows.MessageBoxButton.OK,
              System.Windows.MessageBoxImage.Error);
            Log.Write(Log.Level.Error, logExMessage, logExFulltext);
        }
    }

    /// <summary>
    /// Reads the specified TableName with selectPattern sorted and Limited
    /// </summary>
    /// <param   name="tableName">
    /// Tablename
    /// </param>
    /// <param   name="selectPattern">
    /// Selektpattern
    /// </param>
    /// <param   name="sortingOrder">
    /// Sortingorder
    /// </param>
    /// <param   name="condition">
    /// Condition
    /// </param>
    /// <param   name="results">
    /// results to get
    /// </param>
    internal static void TableReadSorted(
      string tableName,
      string selectPattern,
      string sortingOrder,
      string condition,
      int results)
    {
        // Same as the four-argument overload but with a WHERE clause; condition is inserted
        // verbatim, so it must be a complete SQL expression with any literals already quoted.
        try
        {
            if (StaticData.DBType == "MSAccess")
            {
                con.Open();
                // For example (Log, *, LogDate DESC, "A = 1", 5) gives "SELECT TOP 5 * FROM Log
                // WHERE A = 1 ORDER BY LogDate DESC"; WHERE has to come before ORDER BY in both
                // dialects.
                cmd.CommandText = "SELECT TOP " + results.ToString()
                              + " "
                              + selectPattern + " FROM " + tableName +
                              " WHERE " +
                              condition + " ORDER BY " + sortingOrder;
            }

            if (StaticData.DBType == "MySQL")
            {
                mySQLcon.Open();
                // The MySQL form of the same example is "SELECT * FROM Log WHERE A = 1 ORDER BY
                // LogDate DESC LIMIT 5", with the limit placed last.
                mySQLcmd.CommandText = "SELECT "
                                       + selectPattern + " FROM " +
                                       tableName + " WHERE " + condition +
                                       " ORDER BY "
                                       + sortingOrder + " LIMIT "
                                       + results.ToString();
            }
        }
        catch (Exception ex)
        {
            string myErrorCode = "#DB020";
            logExMessage = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                           "): " + ex.Message.ToString();
            logExFulltext = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                            "): " + ex.ToString();
            System.Windows.MessageBox.Show(
              ex.Message + errorMessagePleaseContactSupport + myErrorCode,
              "Error reading table " + tableName + " (" + myErrorCode + ")",
              System.Windows.MessageBoxButton.OK,
              System.Windows.MessageBoxImage.Error);
            Log.Write(Log.Level.Error, logExMessage, logExFulltext);
        }
    }

    /// <summary>
    /// Reads the specified table with the specified Selectpattern
    /// </summary>
    /// <param   name="tableName">
    /// tablename
    /// </param>
    /// <param   name="selectPattern">
    /// selectpattern
    /// </param>
    internal static void TableRead(string tableName, string selectPattern)
    {
        // The plain whole-table read used by GenerateQSOshortList, GenerateFullQSOList,
        // FillGrid(), GetUserData and the StaticData loaders; it also serves as the first contact
        // with the database at startup, which is why its catch block treats failures differently.
        try
        {
            if (StaticData.DBType == "MSAccess")
            {
                con.Open();
                cmd.CommandText = "SELECT "
                              + selectPattern + " FROM " + tableName;
            }

            if (StaticData.DBType == "MySQL")
            {
                mySQLcon.Open();
                mySQLcmd.CommandText = "SELECT "
                                       + selectPattern + " FROM " + tableName;
            }
        }
        catch (Exception ex)
        {
            // After startup a failure here is reported and logged like the other readers, and the
            // caller carries on.
            if (Login.ApplicationStart is not true)
            {
                string myErrorCode = "#DB018";
                logExMessage = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                               "): " + ex.Message.ToString();
                logExFulltext = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                                "): " + ex.ToString();
                System.Windows.MessageBox.Show(
                  ex.Message + errorMessagePleaseContactSupport + myErrorCode,
                  "Error reading table " + tableName + " (" + myErrorCode + ")",
                  System.Windows.MessageBoxButton.OK,
                  System.Windows.MessageBoxImage.Error);
                Log.Write(Log.Level.Error, logExMessage, logExFulltext);
            }

            // While Login.ApplicationStart is true, a failed open means the database cannot be
            // reached at all, so the program shows a fatal dialog with the exception type and
            // message and stops instead of logging.
            if (Login.ApplicationStart is true)
            {
                string myErrorCode = "#DB019";
                System.Windows.MessageBox.Show(
                  "FATAL ERROR" + "\n" + "Can't connect to Database." +
                  "\n" + "Shutting down." + "\n" + "\n" + ex.GetType() +
                  "\n" + "\n" +
                  ex.Message,
                  "DATABASE ERROR " + myErrorCode, System.Windows.MessageBoxButton.OK,
                  System.Windows.MessageBoxImage.Error);
                // Environment.Exit ends the process with exit code 1 right after the dialog is
                // closed; no code after this line and no normal WPF shutdown runs.
                System.Environment.Exit(1);
            }
        }
    }

    /// <summary>
    /// Reads the specified table with the specified Selectpattern and conditions
    /// </summary>
    /// <param   name="tableName">
    /// tablename
    /// </param>
    /// <param   name="selectPattern">
    /// selectpattern
    /// </param>
    /// <param   name="conditions">
    /// conditions
    /// </param>
    internal static void TableRead(
      string tableName,
      string selectPattern,
      string conditions)
    {
        // Unlike the other read overloads this one closes the connection itself before opening, so
        // it works when the caller left the connection open; the connection string is still
        // whatever Connect last set.
        CloseCon();
        try
        {
            if (StaticData.DBType == "MSAccess")
            {
                con.Open();
                // conditions is placed after WHERE verbatim, for example (QSO, *, "QSOBand =
                // '20m'") gives "SELECT * FROM QSO WHERE QSOBand = '20m'"; the same text serves
                // both backends because no row limit is involved.
                cmd.CommandText = "SELECT " + selectPattern +
                                  " FROM " + tableName + " WHERE " +
                                  conditions;
            }

            if (StaticData.DBType == "MySQL")
            {
                mySQLcon.Open();
                mySQLcmd.CommandText = "SELECT "
                                       + selectPattern + " FROM " +
                                       tableName + " WHERE " + conditions;
            }
        }
        catch (Exception ex)
        {
            string myErrorCode = "#DB017";
            logExMessage = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                           "): " + ex.Message.ToString();
            logExFulltext = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                            "): " + ex.ToString();
            System.Windows.MessageBox.Show(
              ex.Message + errorMessagePleaseContactSupport + myErrorCode,
              "Error reading table " + tableName + " (" + myErrorCode + ")",
              System.Windows.MessageBoxButton.OK,
              System.Windows.MessageBoxImage.Error);
            Log.Write(Log.Level.Error, logExMessage, logExFulltext);
        }
    }

    /// <summary>
    /// Reads the specified table with the specified selectpattern, conditions and
    /// topX
    /// </summary>
    /// <param   name="tableName">
    /// tablename
    /// </param>
    /// <param   name="selectPattern">
    /// selectpattern
    /// </param>
    /// <param   name="conditions">
    /// conditions
    /// </param>
    /// <param   name="topX">
    /// Entries to get
    /// </param>
    internal static void TableRead(
      string tableName,
      string selectPattern,
      string conditions,
      int topX)
    {
        // Like the three-argument conditions overload but limited to topX rows, and without a
        // CloseCon of its own, so Connect must come first.
        try
        {
            if (StaticData.DBType == "MSAccess")
            {
                con.Open();
                // There is no ORDER BY, so which topX rows come back is left to the database
                // engine; for example topX 3 gives "SELECT TOP 3 * FROM QSO WHERE cond" for Access
                // and "SELECT * FROM QSO WHERE cond LIMIT 3" for MySQL.
                cmd.CommandText = "SELECT TOP "
                              + topX.ToString() + " " + selectPattern
                              + " FROM "
                              + tableName + " WHERE " + conditions;
            }

            if (StaticData.DBType == "MySQL")
            {
                mySQLcon.Open();
                mySQLcmd.CommandText = "SELECT "
                              + selectPattern + " FROM " + tableName + " WHERE "
                              + conditions
                              + " LIMIT "
                              + topX.ToString();
            }
        }
        catch (Exception ex)
        {
            string myErrorCode = "#DB016";
            logExMessage = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                           "): " + ex.Message.ToString();
            logExFulltext = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                            "): " + ex.ToString();
            System.Windows.MessageBox.Show(
              ex.Message + errorMessagePleaseContactSupport + myErrorCode,
              "Error reading table " + tableName + " (" + myErrorCode + ")",
              System.Windows.MessageBoxButton.OK,
              System.Windows.MessageBoxImage.Error);
            Log.Write(Log.Level.Error, logExMessage, logExFulltext);
        }
    }

    /// <summary>
    /// Reads the specified table with the specified selectpattern and topX
    /// </summary>
    /// <param   name="tableName">
    /// tablename
    /// </param>
    /// <param   name="selectPattern">
    /// selectpattern
    /// </param>
    /// <param   name="topX">
    /// entries to get
    /// </param>
    internal static void TableRead(
      string tableName,
      string selectPattern,
      int topX)
    {
        // Limits an unfiltered read to topX rows; used by FillGrid(int). Connect must run first,
        // as with the other overloads that do not close the connection themselves.
        try
        {
            if (StaticData.DBType == "MSAccess")
            {
                con.Open();
                // As in the other limited reads, the row count is written into the SQL text, and
                // without ORDER BY the engine picks which rows count as the first topX.
                cmd.CommandText = "SELECT TOP " + topX.ToString()
                              + " "
                              + selectPattern + " FROM "
                              + tableName;
            }

            if (StaticData.DBType == "MySQL")
            {
                mySQLcon.Open();
                mySQLcmd.CommandText = "SELECT " +
                                       selectPattern + " FROM "
                                       + tableName + " LIMIT "
                                       + topX.ToString();
            }
        }
        catch (Exception ex)
        {
            string myErrorCode = "#DB015";
            logExMessage = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                           "): " + ex.Message.ToString();
            logExFulltext = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                            "): " + ex.ToString();
            System.Windows.MessageBox.Show(
              ex.Message + errorMessagePleaseContactSupport + myErrorCode,
              "Error reading table " + tableName + " (" + myErrorCode + ")",
              System.Windows.MessageBoxButton.OK,
              System.Windows.MessageBoxImage.Error);
            Log.Write(Log.Level.Error, logExMessage, logExFulltext);
        }
    }

    /// <summary>
    /// Search Table using parameter
    /// </summary>
    /// <param   name="tableName">
    /// Tablename
    /// </param>
    /// <param   name="selectPattern">
    /// selection Pattern
    /// </param>
    /// <param   name="selectCondition">
    /// condition to look for
    /// </param>
    internal static void TableSearch(
      string tableName,
      string selectPattern,
      string selectCondition)
    {
        // There is no try block here, so a failed Open or other exception goes straight to the
        // caller; the Access branch only opens the connection and sets the command text for the
        // caller to execute.
        if (StaticData.DBType == "MSAccess")
        {
            con.Open();
            cmd.CommandText = "SELECT " + selectPattern + " FROM " +
                              tableName + " WHERE "
                              + selectCondition;
        }

        if (StaticData.DBType == "MySQL")
        {
            DBMySQL.DoExecNonQ("SELECT " + selectPattern + " FROM " +
                               tableName + " WHERE "
                               + selectCondition);
        }
    }

    /// <summary>
    /// Insert Data via parameters
    /// </summary>
    /// <param name="tableName">
    /// destination table
    /// </param>
    /// <param name="tableFields">
    /// destination table fields
    /// </param>
    /// <param name="tableValues">
    /// values to write
    /// </param>
    internal static void DataInsert(string tableName, string tableFields,
                                    string tableValues)
    {
        // tableFields and tableValues are placed inside the parentheses verbatim, so the caller
        // passes a comma-separated column list and a value list of the same length with literals
        // already quoted; for example (QSO, "QSOCall, QSOBand", "'X', '20m'") gives "INSERT INTO
        // QSO (QSOCall, QSOBand) VALUES ('X', '20m')".
        if (StaticData.DBType == "MSAccess")
        {
            try
            {
                // Open needs a closed connection, so callers run Connect or CloseCon before
                // inserting; a failure here lands in the catch like a failed insert.
                con.Open();
                cmd.CommandText = "INSERT INTO "
                              + tableName + " (" + tableFields +
                              ") VALUES (" + tableValues + ")";
                dataCount = cmd.ExecuteNonQuery();
                dataCount = 0;
                // MainWindow.gotError is false after a successful Access insert and true after a
                // failed one, so callers can check it after the call; the MySQL branch below does
                // not set it in this method.
                MainWindow.gotError = false;
            }
            catch (Exception ex)
            {
                string myErrorCode = "#DB014";
                logExMessage = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                               "): " + ex.Message.ToString();
                logExFulltext = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                                "): " + ex.ToString();
                System.Windows.MessageBox.Show(
                  ex.Message + errorMessagePleaseContactSupport +
                  myErrorCode,
                  "Error writing database (" + myErrorCode + ")",
                  System.Windows.MessageBoxButton.OK,
                  System.Windows.MessageBoxImage.Error);
                Log.Write(Log.Level.Error, logExMessage, logExFulltext);
                // The flag is raised after the dialog and the log entry, so by the time it is set
                // both have already happened.
                MainWindow.gotError = true;
            }

            // Placed after the try/catch so the connection is closed whether the insert succeeded
            // or failed.
            CloseCon();
        }

        if (StaticData.DBType == "MySQL")
        {
            // For MySQL the finished INSERT text is handed to DBMySQL.DoExecNonQ, which takes care
            // of running it; this method neither opens nor closes mySQLcon.
            DBMySQL.DoExecNonQ("INSERT INTO " + tableName + " (" + tableFields +
                               ") VALUES (" + tableValues + ")");
        }

        // These clears run after either backend's branch and whatever its outcome, so every insert
        // call ends with all five dictionaries empty.
        DataInsertStrings.Clear();
        DataInsertDoubles.Clear();
        DataInsertIntegers.Clear();
        DataInsertLongs.Clear();
        DataInsertBool.Clear();
    }

    /// <summary>
    /// Update table
    /// </summary>
    /// <param   name="tableName">
    /// Destination Table
    /// </param>
    /// <param   name="updateValues">
    /// update to values
    /// </param>
    /// <param   name="updateCondition">
    /// condition
    /// </param>
    internal static void DataUpdate(string tableName, string updateValues,
                                    string updateCondition)
    {
        // There is no try/catch and no close here: an exception goes to the caller, and after
        // success the connection stays open until the next Connect or CloseCon.
        if (StaticData.DBType == "MSAccess")
        {
            con.Open();
            // updateValues is the SET list and updateCondition the WHERE expression, both
            // verbatim; for example (QSO, "QSOBand = '20m'", "ID = 5") gives "UPDATE QSO SET
            // QSOBand = '20m' WHERE ID = 5".
            cmd.CommandText = "UPDATE " +
                              tableName + " SET " + updateValues + " WHERE " +
                              updateCondition;
            dataCount = cmd.ExecuteNonQuery();

            dataCount = 0;
        }

        // The MySQL branch builds the same statement and runs it on mySQLcmd directly, discarding
        // the affected-row count.
        if (StaticData.DBType == "MySQL")
        {
            mySQLcon.Open();
            mySQLcmd.CommandText = "UPDATE "
                                   + tableName + " SET " + updateValues + " WHERE " +
                                   updateCondition;
            mySQLcmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Update table
    /// </summary>
    /// <param   name="tableName">
    /// Destination Table
    /// </param>
    /// <param   name="updateValues">
    /// values to update
    /// </param>
    internal static void DataUpdate(string tableName, string updateValues)
    {
        // Without a WHERE clause this updates every row of the table, for example (System,
        // "StartCount = 3") sets StartCount to 3 in each row of System.
        if (StaticData.DBType == "MSAccess")
        {
            con.Open();
            cmd.CommandText = "UPDATE " +
                              tableName + " SET " + updateValues;
            dataCount = cmd.ExecuteNonQuery();

            dataCount = 0;
        }

        // As in the conditioned overload, no try/catch and no close, so the MySQL connection stays
        // open after success and exceptions reach the caller.
        if (StaticData.DBType == "MySQL")
        {
            mySQLcon.Open();
            mySQLcmd.CommandText = "UPDATE "
                                   + tableName + " SET " + updateValues;
            mySQLcmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Delete rows in table
    /// </summary>
    /// <param   name="tableName">
    /// Table name
    /// </param>
    /// <param   name="delCondition">
    /// where condition
    /// </param>
    internal static void DataDelete(string tableName, string delCondition)
    {
        // Closes the connection right after the delete, unlike the update methods; with no try
        // block, an exception skips that Close and goes to the caller.
        if (StaticData.DBType == "MSAccess")
        {
            con.Open();
            // delCondition is the WHERE expression verbatim, for example (QSO, "ID = 5") gives
            // "DELETE FROM QSO WHERE ID = 5".
            cmd.CommandText = "DELETE FROM " + tableName + " WHERE " +
                              delCondition;
            dataCount = cmd.ExecuteNonQuery();
            dataCount = 0;
            con.Close();
        }

        if (StaticData.DBType == "MySQL")
        {
            // The MySQL branch mirrors the Access one: open, run the DELETE on mySQLcmd, close.
            mySQLcon.Open();
            mySQLcmd.CommandText = "DELETE FROM "
                                   + tableName + " WHERE " + delCondition;
            mySQLcmd.ExecuteNonQuery();
            mySQLcon.Close();
        }
    }

    /// <summary>
    /// Generates a ShortList with QSO´s to provide a faster way to access QSO´s
    /// Contains only callsign, CurrentTime, Band, Mode and Frequency
    /// </summary>
    public static void GenerateQSOshortList()
    {
        // Rebuilds the short list from scratch on each call, so rows removed from the database
        // since the last call disappear from it.
        QSOshortList.Clear();
        // This first instance is never filled; each row below replaces q with a new QSO before
        // setting its fields.
        QSO q = new();
        Nr.Clear();
        // Connect has to come before TableRead so the Open inside TableRead finds a closed
        // connection that has a connection string.
        Connect();
        TableRead("QSO", "*");
        if (StaticData.DBType == "MSAccess")
        {
            try
            {
                // If the query fails, the method shows #DB001, closes what is open and returns,
                // leaving QSOshortList empty because it was cleared above.
                reader = cmd.ExecuteReader();
            }
            catch (Exception ex)
            {
                string myErrorCode = "#DB001";
                System.Windows.MessageBox.Show(
                  ex.Message + errorMessagePleaseContactSupport + myErrorCode,
                  "Error reading database (" + myErrorCode + ")",
                  System.Windows.MessageBoxButton.OK,
                  System.Windows.MessageBoxImage.Error);
                CloseReader();
                CloseCon();
                return;
            }

            // Each row becomes a new QSO holding only ID, call, start time, band, mode and
            // frequency; any of these that is NULL in the database gets 0, an empty string or
            // DateTime.MinValue.
            while (reader.Read())
            {
                q = new();
                // A NULL ID becomes 0, and that value is then used as the list key below.
                if (reader["ID"] != DBNull.Value)
                {
                    q.DbId = Convert.ToInt64(reader["ID"]);
                }
                else
                {
                    q.DbId = 0;
                }

                if (reader["QSOCall"] != DBNull.Value)
                {
                    q.Call = Convert.ToString(reader["QSOCall"]);
                }
                else
                {
                    q.Call = string.Empty;
                }

                if (reader["QSOStart"] != DBNull.Value)
                {
                    q.Start = Convert.ToDateTime(reader["QSOStart"]);
                }
                else
                {
                    q.Start = DateTime.MinValue;
                }

                if (reader["QSOBand"] != DBNull.Value)
                {
                    q.Band = Convert.ToString(reader["QSOBand"]);
                }
                else
                {
                    q.Band = string.Empty;
                }

                if (reader["QSOMode"] != DBNull.Value)
                {
                    q.Mode = Convert.ToString(reader["QSOMode"]);
                }
                else
                {
                    q.Mode = string.Empty;
                }

                if (reader["QSOFrequency"] != DBNull.Value)
                {
                    q.Frequency = Convert.ToDouble(reader["QSOFrequency"]);
                }
                else
                {
                    q.Frequency = 0;
                }

                // Entries are keyed by the database ID, so later lookups by DbId find this row's
                // QSO.
                QSOshortList.Add(q.DbId, q);
            }
        }

        // This branch null-checks only QSOStart and QSOFrequency. Convert.ToString turns DBNull
        // into an empty string, so NULL call, band and mode end up empty as in the Access branch,
        // while Convert.ToInt64 on a NULL ID throws.
        if (StaticData.DBType == "MySQL")
        {
            try
            {
                mySQLreader = mySQLcmd.ExecuteReader();
            }
            catch (Exception ex)
            {
                string myErrorCode = "#DB002";
                System.Windows.MessageBox.Show(
                  ex.Message + errorMessagePleaseContactSupport + myErrorCode,
                  "Error reading database (" + myErrorCode + ")",
                  System.Windows.MessageBoxButton.OK,
                  System.Windows.MessageBoxImage.Error);
                CloseReader();
                CloseCon();
                return;
            }

            while (mySQLreader.Read())
            {
                q = new();
                q.DbId = Convert.ToInt64(mySQLreader["ID"]);

                q.Call = Convert.ToString(mySQLreader["QSOCall"]);

                q.Start = mySQLreader["QSOStart"] != DBNull.Value ? Convert.ToDateTime(mySQLreader["QSOStart"]) : DateTime.MinValue;

                q.Band = Convert.ToString(mySQLreader["QSOBand"]);

                q.Mode = Convert.ToString(mySQLreader["QSOMode"]);

                q.Frequency = mySQLreader["QSOFrequency"] != DBNull.Value ? Convert.ToDouble(mySQLreader["QSOFrequency"]) : 0;

                QSOshortList.Add(q.DbId, q);
            }
        }

        // The reader is closed before the connection; both are closed on success, and the catch
        // above does the same before returning.
        CloseReader();
        CloseCon();
    }

    /// <summary>
    /// Generates a List with all QSO´s to provide a faster way to access QSO´s
    /// </summary>
    public static void GenerateFullQSOList()
    {
        // Rebuilds QSOCol from all columns of every QSO row; the sequence is Connect, TableRead,
        // ExecuteReader, one QSO per row, then close and deferred logging.
        QSOCol.Clear();
        Connect();
        TableRead("QSO", "*");
        // counter is the running number passed as the first QSO constructor argument, and it is
        // raised before the NULL-ID check, so a skipped row still uses up a number; rows with IDs
        // 7, NULL, 9 get counters 1 and 3.
        int counter = 0;
        if (StaticData.DBType == "MSAccess")
        {
            try
            {
                // On failure the method shows #DB003, logs and returns without closing; the
                // connection opened by TableRead is closed by the next Connect, which calls
                // CloseCon first.
                reader = cmd.ExecuteReader();
            }
            catch (Exception ex)
            {
                string myErrorCode = "#DB003";
                System.Windows.MessageBox.Show(
                  ex.Message + errorMessagePleaseContactSupport + myErrorCode,
                  "Error reading database (" + myErrorCode + ")",
                  System.Windows.MessageBoxButton.OK,
                  System.Windows.MessageBoxImage.Error);
                Log.Write(Log.Level.Error, ex.Message, ex.ToString());
                return;
            }

            while (reader.Read())
            {
                // The try is inside the loop, so a row that fails to convert shows its own #DB004
                // dialog and the loop goes on with the next row instead of ending the read.
                try
                {
                    counter++;
                    long dbId;
                    if (reader["ID"] != DBNull.Value)
                    {
                        dbId = Convert.ToInt64(reader["ID"]);
                    }
                    else
                    {
                        // Rows without an ID are skipped entirely, because the ID is the key under
                        // which the QSO is stored in QSOCol.
                        continue;
                    }

                    // Each column below follows one pattern: a NULL becomes DateTime.MinValue, an
                    // empty string, 0 or false, and any other value goes through Convert, which
                    // throws for text that cannot be converted and sends the row to the catch.
                    DateTime qCreated;
                    if (reader["QSOCreated"] != DBNull.Value)
                    {
                        qCreated = Convert.ToDateTime(reader["QSOCreated"]);
                    }
                    else
                    {
                        qCreated = DateTime.MinValue;
                    }

                    string qCreatedBy;
                    if (reader["QSOCreatedBy"] != DBNull.Value)
                    {
                        qCreatedBy = Convert.ToString(reader["QSOCreatedBy"]);
                    }
                    else
                    {
                        qCreatedBy = string.Empty;
                    }

                    DateTime qModified;
                    if (reader["QSOModified"] != DBNull.Value)
                    {
                        qModified = Convert.ToDateTime(reader["QSOModified"]);
                    }
                    else
                    {
                        qModified = DateTime.MinValue;
                    }

                    string qModifiedBy;
                    if (reader["QSOModifiedBy"] != DBNull.Value)
                    {
                        qModifiedBy = Convert.ToString(reader["QSOModifiedBy"]);
                    }
                    else
                    {
                        qModifiedBy = string.Empty;
                    }

                    DateTime qsoStart;
                    if (reader["QSOStart"] != DBNull.Value)
                    {
                        qsoStart = Convert.ToDateTime(reader["QSOStart"]);
                    }
                    else
                    {
                        qsoStart = DateTime.MinValue;
                    }

                    DateTime qsoEnd;
                    if (reader["QSOEnd"] != DBNull.Value)
                    {
                        qsoEnd = Convert.ToDateTime(reader["QSOEnd"]);
                    }
                    else
                    {
                        qsoEnd = DateTime.MinValue;
                    }

                    double qFrequency;
                    if (reader["QSOFrequency"] != DBNull.Value)
                    {
                        qFrequency = Convert.ToDouble(reader["QSOFrequency"]);
                    }
                    else
                    {
                        qFrequency = 0;
                    }

                    string qBand;
                    if (reader["QSOBand"] != DBNull.Value)
                    {
                        qBand = Convert.ToString(reader["QSOBand"]);
                    }
                    else
                    {
                        qBand = string.Empty;
                    }

                    string qMode;
                    if (reader["QSOMode"] != DBNull.Value)
                    {
                        qMode = Convert.ToString(reader["QSOMode"]);
                    }
                    else
                    {
                        qMode = string.Empty;
                    }

                    string call;
                    if (reader["QSOCall"] != DBNull.Value)
                    {
                        call = Convert.ToString(reader["QSOCall"]);
                    }
                    else
                    {
                        call = string.Empty;
                    }

                    string name;
                    if (reader["QSOName"] != DBNull.Value)
                    {
                        name = Convert.ToString(reader["QSOName"]);
                    }
                    else
                    {
                        name = string.Empty;
                    }

                    string rstS;
                    if (reader["QSO_RST_Sent"] != DBNull.Value)
                    {
                        rstS = Convert.ToString(reader["QSO_RST_Sent"]);
                    }
                    else
                    {
                        rstS = string.Empty;
                    }

                    string rstR;
                    if (reader["QSO_RST_Received"] != DBNull.Value)
                    {
                        rstR = Convert.ToString(reader["QSO_RST_Received"]);
                    }
                    else
                    {
                        rstR = string.Empty;
                    }

                    string dok;
                    if (reader["QSO_DOK"] != DBNull.Value)
                    {
                        dok = Convert.ToString(reader["QSO_DOK"]);
                    }
                    else
                    {
                        dok = string.Empty;
                    }

                    string locator;
                    if (reader["QSO_Locator"] != DBNull.Value)
                    {
                        locator = Convert.ToString(reader["QSO_Locator"]);
                    }
                    else
                    {
                        locator = string.Empty;
                    }

                    string state;
                    if (reader["QSOState"] != DBNull.Value)
                    {
                        state = Convert.ToString(reader["QSOState"]);
                    }
                    else
                    {
                        state = string.Empty;
                    }

                    string qTH;
                    if (reader["QSO_QTH"] != DBNull.Value)
                    {
                        qTH = Convert.ToString(reader["QSO_QTH"]);
                    }
                    else
                    {
                        qTH = string.Empty;
                    }

                    string country;
                    if (reader["QSOCountry"] != DBNull.Value)
                    {
                        country = Convert.ToString(reader["QSOCountry"]);
                    }
                    else
                    {
                        country = string.Empty;
                    }

                    bool isQso;
                    // Convert.ToBoolean accepts a boolean column directly, and also the text
                    // values "True" or "False"; other text throws and lands in the per-row catch.
                    if (reader["QSO_IsContact"] != DBNull.Value)
                    {
                        isQso = Convert.ToBoolean(reader["QSO_IsContact"]);
                    }
                    else
                    {
                        isQso = false;
                    }

                    bool isSwl;
                    if (reader["QSO_IsSWL"] != DBNull.Value)
                    {
                        isSwl = Convert.ToBoolean(reader["QSO_IsSWL"]);
                    }
                    else
                    {
                        isSwl = false;
                    }

                    string comment;
                    if (reader["QSO_Comment"] != DBNull.Value)
                    {
                        comment = Convert.ToString(reader["QSO_Comment"]);
                    }
                    else
                    {
                        comment = string.Empty;
                    }

                    string qsl;
                    if (reader["QSO_QSLvia"] != DBNull.Value)
                    {
                        qsl = Convert.ToString(reader["QSO_QSLvia"]);
                    }
                    else
                    {
                        qsl = string.Empty;
                    }

                    string manager;
                    if (reader["QSO_QSLManager"] != DBNull.Value)
                    {
                        manager = Convert.ToString(reader["QSO_QSLManager"]);
                    }
                    else
                    {
                        manager = string.Empty;
                    }

                    string distr;
                    if (reader["QSO_Distr"] != DBNull.Value)
                    {
                        distr = Convert.ToString(reader["QSO_Distr"]);
                    }
                    else
                    {
                        distr = string.Empty;
                    }

                    string qsoIota;
                    if (reader["QSO_IOTA"] != DBNull.Value)
                    {
                        qsoIota = Convert.ToString(reader["QSO_IOTA"]);
                    }
                    else
                    {
                        qsoIota = string.Empty;
                    }

                    string qsoSota;
                    if (reader["QSO_SOTA"] != DBNull.Value)
                    {
                        qsoSota = Convert.ToString(reader["QSO_SOTA"]);
                    }
                    else
                    {
                        qsoSota = string.Empty;
                    }

                    int qsoCq;
                    if (reader["QSO_CQ"] != DBNull.Value)
                    {
                        qsoCq = Convert.ToInt32(reader["QSO_CQ"]);
                    }
                    else
                    {
                        qsoCq = 0;
                    }

                    int qsoItu;
                    if (reader["QSO_ITU"] != DBNull.Value)
                    {
                        qsoItu = Convert.ToInt32(reader["QSO_ITU"]);
                    }
                    else
                    {
                        qsoItu = 0;
                    }

                    // The arguments are passed by position, so their order must match the QSO
                    // constructor's parameter list; swapping neighbours of the same type, such as
                    // call and name, would still compile and put values in the wrong fields.
                    QSO q = new(counter, dbId, qCreated, qCreatedBy,
                                qModified, qModifiedBy,
                                qsoStart, qsoEnd, qFrequency, qBand, qMode,
                                call, name, rstS, rstR, dok, locator, state,
                                qTH, country, isQso, isSwl, comment, qsl,
                                manager, qsoCq, qsoItu, distr, qsoIota,
                                qsoSota);

                    // The collection is keyed by the database ID, as the short list is.
                    QSOCol.Add(q.DbId, q);
                }
                catch (Exception ex)
                {
                    // Each failing row overwrites logExMessage and logExFulltext, so only the last
                    // failure reaches Log at the end of the method, while every failure still
                    // shows its own dialog.
                    string myErrorCode = "#DB004";
                    logExMessage = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                                   "): " + ex.Message.ToString();
                    logExFulltext = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                                    "): " + ex.ToString();
                    System.Windows.MessageBox.Show(
                      ex.Message + errorMessagePleaseContactSupport + myErrorCode,
                      "Error reading database (" + myErrorCode + ")",
                      System.Windows.MessageBoxButton.OK,
                      System.Windows.MessageBoxImage.Error);
                }
            }
        }

        // The MySQL branch repeats the Access branch column by column, with the same defaults for
        // NULL and its own codes #DB005 and #DB006.
        if (StaticData.DBType == "MySQL")
        {
            try
            {
                mySQLreader = mySQLcmd.ExecuteReader();
            }
            catch (Exception ex)
            {
                string myErrorCode = "#DB005";
                System.Windows.MessageBox.Show(
                  ex.Message + errorMessagePleaseContactSupport + myErrorCode,
                  "Error reading database (" + myErrorCode + ")",
                  System.Windows.MessageBoxButton.OK,
                  System.Windows.MessageBoxImage.Error);
                Log.Write(Log.Level.Error, ex.Message, ex.ToString());
                return;
            }

            while (mySQLreader.Read())
            {
                try
                {
                    counter++;
                    long dbId;
                    if (mySQLreader["ID"] != DBNull.Value)
                    {
                        dbId = Convert.ToInt64(mySQLreader["ID"]);
                    }
                    else
                    {
                        continue;
                    }

                    DateTime qCreated;
                    if (mySQLreader["QSOCreated"] != DBNull.Value)
                    {
                        qCreated = Convert.ToDateTime(mySQLreader["QSOCreated"]);
                    }
                    else
                    {
                        qCreated = DateTime.MinValue;
                    }

                    string qCreatedBy;
                    if (mySQLreader["QSOCreatedBy"] != DBNull.Value)
                    {
                        qCreatedBy = Convert.ToString(mySQLreader["QSOCreatedBy"]);
                    }
                    else
                    {
                        qCreatedBy = string.Empty;
                    }

                    DateTime qModified;
                    if (mySQLreader["QSOModified"] != DBNull.Value)
                    {
                        qModified = Convert.ToDateTime(mySQLreader["QSOModified"]);
                    }
                    else
                    {
                        qModified = DateTime.MinValue;
                    }

                    string qModifiedBy;
                    if (mySQLreader["QSOModifiedBy"] != DBNull.Value)
                    {
                        qModifiedBy = Convert.ToString(mySQLreader["QSOModifiedBy"]);
                    }
                    else
                    {
                        qModifiedBy = string.Empty;
                    }

                    DateTime qsoStart;
                    if (mySQLreader["QSOStart"] != DBNull.Value)
                    {
                        qsoStart = Convert.ToDateTime(mySQLreader["QSOStart"]);
                    }
                    else
                    {
                        qsoStart = DateTime.MinValue;
                    }

                    DateTime qsoEnd;
                    if (mySQLreader["QSOEnd"] != DBNull.Value)
                    {
                        qsoEnd = Convert.ToDateTime(mySQLreader["QSOEnd"]);
                    }
                    else
                    {
                        qsoEnd = DateTime.MinValue;
                    }

                    double qFrequency;
                    if (mySQLreader["QSOFrequency"] != DBNull.Value)
                    {
                        qFrequency = Convert.ToDouble(mySQLreader["QSOFrequency"]);
                    }
                    else
                    {
                        qFrequency = 0;
                    }

                    string qBand;
                    if (mySQLreader["QSOBand"] != DBNull.Value)
                    {
                        qBand = Convert.ToString(mySQLreader["QSOBand"]);
                    }
                    else
                    {
                        qBand = string.Empty;
                    }

                    string qMode;
                    if (mySQLreader["QSOMode"] != DBNull.Value)
                    {
                        qMode = Convert.ToString(mySQLreader["QSOMode"]);
                    }
                    else
                    {
                        qMode = string.Empty;
                    }

                    string call;
                    if (mySQLreader["QSOCall"] != DBNull.Value)
                    {
                        call = Convert.ToString(mySQLreader["QSOCall"]);
                    }
                    else
                    {
                        call = string.Empty;
                    }

                    string name;
                    if (mySQLreader["QSOName"] != DBNull.Value)
                    {
                        name = Convert.ToString(mySQLreader["QSOName"]);
                    }
                    else
                    {
                        name = string.Empty;
                    }

                    string rstS;
                    if (mySQLreader["QSO_RST_Sent"] != DBNull.Value)
                    {
                        rstS = Convert.ToString(mySQLreader["QSO_RST_Sent"]);
                    }
                    else
                    {
                        rstS = string.Empty;
                    }

                    string rstR;
                    if (mySQLreader["QSO_RST_Received"] != DBNull.Value)
                    {
                        rstR = Convert.ToString(mySQLreader["QSO_RST_Received"]);
                    }
                    else
                    {
                        rstR = string.Empty;
                    }

                    string dok;
                    if (mySQLreader["QSO_DOK"] != DBNull.Value)
                    {
                        dok = Convert.ToString(mySQLreader["QSO_DOK"]);
                    }
                    else
                    {
                        dok = string.Empty;
                    }

                    string locator;
                    if (mySQLreader["QSO_Locator"] != DBNull.Value)
                    {
                        locator = Convert.ToString(mySQLreader["QSO_Locator"]);
                    }
                    else
                    {
                        locator = string.Empty;
                    }

                    string state;
                    if (mySQLreader["QSOState"] != DBNull.Value)
                    {
                        state = Convert.ToString(mySQLreader["QSOState"]);
                    }
                    else
                    {
                        state = string.Empty;
                    }

                    string qTH;
                    if (mySQLreader["QSO_QTH"] != DBNull.Value)
                    {
                        qTH = Convert.ToString(mySQLreader["QSO_QTH"]);
                    }
                    else
                    {
                        qTH = string.Empty;
                    }

                    string country;
                    if (mySQLreader["QSOCountry"] != DBNull.Value)
                    {
                        country = Convert.ToString(mySQLreader["QSOCountry"]);
                    }
                    else
                    {
                        country = string.Empty;
                    }

                    bool isQso;
                    if (mySQLreader["QSO_IsContact"] != DBNull.Value)
                    {
                        isQso = Convert.ToBoolean(mySQLreader["QSO_IsContact"]);
                    }
                    else
                    {
                        isQso = false;
                    }

                    bool isSwl;
                    if (mySQLreader["QSO_IsSWL"] != DBNull.Value)
                    {
                        isSwl = Convert.ToBoolean(mySQLreader["QSO_IsSWL"]);
                    }
                    else
                    {
                        isSwl = false;
                    }

                    string comment;
                    if (mySQLreader["QSO_Comment"] != DBNull.Value)
                    {
                        comment = Convert.ToString(mySQLreader["QSO_Comment"]);
                    }
                    else
                    {
                        comment = string.Empty;
                    }

                    string qsl;
                    if (mySQLreader["QSO_QSLvia"] != DBNull.Value)
                    {
                        qsl = Convert.ToString(mySQLreader["QSO_QSLvia"]);
                    }
                    else
                    {
                        qsl = string.Empty;
                    }

                    string manager;
                    if (mySQLreader["QSO_QSLManager"] != DBNull.Value)
                    {
                        manager = Convert.ToString(mySQLreader["QSO_QSLManager"]);
                    }
                    else
                    {
                        manager = string.Empty;
                    }

                    string distr;
                    if (mySQLreader["QSO_Distr"] != DBNull.Value)
                    {
                        distr = Convert.ToString(mySQLreader["QSO_Distr"]);
                    }
                    else
                    {
                        distr = string.Empty;
                    }

                    string qsoIota;
                    if (mySQLreader["QSO_IOTA"] != DBNull.Value)
                    {
                        qsoIota = Convert.ToString(mySQLreader["QSO_IOTA"]);
                    }
                    else
                    {
                        qsoIota = string.Empty;
                    }

                    string qsoSota;
                    if (mySQLreader["QSO_SOTA"] != DBNull.Value)
                    {
                        qsoSota = Convert.ToString(mySQLreader["QSO_SOTA"]);
                    }
                    else
                    {
                        qsoSota = string.Empty;
                    }

                    int qsoCq;
                    if (mySQLreader["QSO_CQ"] != DBNull.Value)
                    {
                        qsoCq = Convert.ToInt32(mySQLreader["QSO_CQ"]);
                    }
                    else
                    {
                        qsoCq = 0;
                    }

                    int qsoItu;
                    if (mySQLreader["QSO_ITU"] != DBNull.Value)
                    {
                        qsoItu = Convert.ToInt32(mySQLreader["QSO_ITU"]);
                    }
                    else
                    {
                        qsoItu = 0;
                    }

                    QSO q = new(counter, dbId, qCreated, qCreatedBy,
                                qModified, qModifiedBy,
                                qsoStart, qsoEnd, qFrequency, qBand, qMode,
                                call, name, rstS, rstR, dok, locator,
                                state, qTH, country, isQso, isSwl, comment,
                                qsl, manager, qsoCq, qsoItu, distr, qsoIota,
                                qsoSota);

                    // Added under the same key rule as in the Access branch.
                    QSOCol.Add(q.DbId, q);
                }
                catch (Exception ex)
                {
                    string myErrorCode = "#DB006";
                    logExMessage = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                                   "): " + ex.Message.ToString();
                    logExFulltext = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                                    "): " + ex.ToString();
                    System.Windows.MessageBox.Show(
                      ex.Message + errorMessagePleaseContactSupport + myErrorCode,
                      "Error reading database (" + myErrorCode + ")",
                      System.Windows.MessageBoxButton.OK,
                      System.Windows.MessageBoxImage.Error);
                }
            }
        }

        // Reader and connection are closed before the deferred log write, on both backends and
        // after per-row failures.
        CloseReader();
        CloseCon();
        // A non-empty message means at least one catch in this method ran; writing it once here
        // and clearing it keeps a stale message from being logged again by a later call.
        if (!string.IsNullOrWhiteSpace(logExMessage))
        {
            Log.Write(Log.Level.Error, logExMessage, logExFulltext);
            logExMessage = string.Empty;
            logExFulltext = string.Empty;
        }
    }

    /// <summary>
    /// Write Full QSO List to Datatable
    /// </summary>
    internal static void FillGrid()
    {
        // Loads the whole QSO table into dtTable; Connect, TableRead and the ExecuteReader below
        // must run in this order because TableRead opens the connection that ExecuteReader uses.
        Connect();
        TableRead("QSO", "*");
        try
        {
            if (StaticData.DBType == "MSAccess")
            {
                reader = cmd.ExecuteReader();
                // DataTable.Load reads every remaining row from the reader into dtTable, building
                // columns from the reader's schema when the table has none yet.
                dtTable.Load(reader);
            }

            if (StaticData.DBType == "MySQL")
            {
                mySQLreader = mySQLcmd.ExecuteReader();
                dtTable.Load(mySQLreader);
            }
        }
        catch (Exception ex)
        {
            // Unlike the TableRead family, this catch only shows the dialog; the log entry is
            // written after the connection is closed.
            string myErrorCode = "#DB007";
            logExMessage = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                           "): " + ex.Message.ToString();
            logExFulltext = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                            "): " + ex.ToString();
            System.Windows.MessageBox.Show(
              ex.Message + errorMessagePleaseContactSupport + myErrorCode,
              "Error reading database (" + myErrorCode + ")",
              System.Windows.MessageBoxButton.OK,
              System.Windows.MessageBoxImage.Error);
        }

        CloseReader();
        CloseCon();
        if (!string.IsNullOrWhiteSpace(logExMessage))
        {
            Log.Write(Log.Level.Error, logExMessage, logExFulltext);
            logExMessage = string.Empty;
            logExFulltext = string.Empty;
        }
    }

    /// <summary>
    /// Write QSO´s that meet conditions
    /// </summary>
    /// <param   name="condition">
    /// Condition
    /// </param>
    internal static void FillGrid(string condition)
    {
        // Loads only the QSO rows matching condition; the text is inserted after WHERE verbatim,
        // so it must be a full SQL expression such as "QSOBand = '20m'".
        Connect();
        TableRead("QSO", "*", condition);
        try
        {
            if (StaticData.DBType == "MSAccess")
            {
                reader = cmd.ExecuteReader();
                dtTable.Load(reader);
            }

            if (StaticData.DBType == "MySQL")
            {
                mySQLreader = mySQLcmd.ExecuteReader();
                dtTable.Load(mySQLreader);
            }
        }
        catch (Exception ex)
        {
            string myErrorCode = "#DB008";
            logExMessage = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                           "): " + ex.Message.ToString();
            logExFulltext = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                            "): " + ex.ToString();
            System.Windows.MessageBox.Show(
              ex.Message + errorMessagePleaseContactSupport + myErrorCode,
              "Error reading database (" + myErrorCode + ")",
              System.Windows.MessageBoxButton.OK,
              System.Windows.MessageBoxImage.Error);
        }

        CloseReader();
        CloseCon();
        if (!string.IsNullOrWhiteSpace(logExMessage))
        {
            Log.Write(Log.Level.Error, logExMessage, logExFulltext);
            logExMessage = string.Empty;
            logExFulltext = string.Empty;
        }
    }

    /// <summary>
    /// Write topX QSO´s to DataTable
    /// </summary>
    /// <param   name="topX">
    /// topX
    /// </param>
    internal static void FillGrid(int topX)
    {
        // Loads topX QSO rows; with no ORDER BY in the query, which rows count as the first topX
        // is up to the database engine.
        Connect();
        TableRead("QSO", "*", topX);
        try
        {
            if (StaticData.DBType == "MSAccess")
            {
                reader = cmd.ExecuteReader();
                dtTable.Load(reader);
            }

            if (StaticData.DBType == "MySQL")
            {
                mySQLreader = mySQLcmd.ExecuteReader();
                dtTable.Load(mySQLreader);
            }
        }
        catch (Exception ex)
        {
            string myErrorCode = "#DB009";
            logExMessage = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                           "): " + ex.Message.ToString();
            logExFulltext = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                            "): " + ex.ToString();
            System.Windows.MessageBox.Show(
              ex.Message + errorMessagePleaseContactSupport + myErrorCode,
              "Error reading database (" + myErrorCode + ")",
              System.Windows.MessageBoxButton.OK,
              System.Windows.MessageBoxImage.Error);
        }

        CloseReader();
        CloseCon();
        if (!string.IsNullOrWhiteSpace(logExMessage))
        {
            Log.Write(Log.Level.Error, logExMessage, logExFulltext);
            logExMessage = string.Empty;
            logExFulltext = string.Empty;
        }
    }

    /// <summary>
    /// Write topX QSO´s that meet Coonditions to DataTable
    /// </summary>
    /// <param   name="condition">
    /// Condition
    /// </param>
    /// <param   name="getTopX">
    /// topX
    /// </param>
    internal static void FillGrid(string condition, int getTopX)
    {
        // Combines the filter and the row limit through the four-argument TableRead; for example
        // ("QSOBand = '20m'", 50) loads at most 50 rows on that band.
        Connect();
        TableRead("QSO", "*", condition, getTopX);
        try
        {
            if (StaticData.DBType == "MSAccess")
            {
                reader = cmd.ExecuteReader();
                dtTable.Load(reader);
            }

            if (StaticData.DBType == "MySQL")
            {
                mySQLreader = mySQLcmd.ExecuteReader();
                dtTable.Load(mySQLreader);
            }
        }
        catch (Exception ex)
        {
            string myErrorCode = "#DB010";
            logExMessage = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                           "): " + ex.Message.ToString();
            logExFulltext = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                            "): " + ex.ToString();
            System.Windows.MessageBox.Show(
              ex.Message + errorMessagePleaseContactSupport + myErrorCode,
              "Error reading database (" + myErrorCode + ")",
              System.Windows.MessageBoxButton.OK,
              System.Windows.MessageBoxImage.Error);
        }

        CloseReader();
        CloseCon();
        if (!string.IsNullOrWhiteSpace(logExMessage))
        {
            Log.Write(Log.Level.Error, logExMessage, logExFulltext);
            logExMessage = string.Empty;
            logExFulltext = string.Empty;
        }
    }

    /// <summary>
    /// Write the n first Log Table Entries to DataTable
    /// </summary>
    /// <param   name="howManyLines">
    /// How many Lines (normally 15)
    /// </param>
    internal static void GenerateLogViewGrid(int howManyLines)
    {
        // Loads the newest log entries: sorting by LogDate descending before TOP or LIMIT keeps
        // the latest howManyLines rows, for example 15 gives the 15 most recent entries.
        Connect();
        TableReadSorted("Log", "*", "LogDate DESC", howManyLines);
        try
        {
            if (StaticData.DBType == "MSAccess")
            {
                reader = cmd.ExecuteReader();
                logTable.Load(reader);
            }

            if (StaticData.DBType == "MySQL")
            {
                mySQLreader = mySQLcmd.ExecuteReader();
                logTable.Load(mySQLreader);
            }
        }
        catch (Exception ex)
        {
            string myErrorCode = "#DB011";
            logExMessage = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                           "): " + ex.Message.ToString();
            logExFulltext = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                            "): " + ex.ToString();
            System.Windows.MessageBox.Show(
              ex.Message + errorMessagePleaseContactSupport + myErrorCode,
              "Error reading database (" + myErrorCode + ")",
              System.Windows.MessageBoxButton.OK,
              System.Windows.MessageBoxImage.Error);
        }

        CloseReader();
        CloseCon();
        if (!string.IsNullOrWhiteSpace(logExMessage))
        {
            Log.Write(Log.Level.Error, logExMessage, logExFulltext);
            logExMessage = string.Empty;
            logExFulltext = string.Empty;
        }
    }

    /// <summary>
    /// Get the n first log Entries with LogEvent to Datatable
    /// </summary>
    /// <param   name="logEvent">
    /// Log Event to Search for
    /// </param>
    /// <param   name="results">
    /// first n Entries
    /// </param>
    internal static void GenerateLogViewGrid(string logEvent, int results)
    {
        // logEvent is passed in the condition slot of TableReadSorted, so it becomes the WHERE
        // clause and must be a full SQL expression, not just an event name.
        Connect();
        // The arguments are in the order of the five-parameter TableReadSorted: table, columns,
        // sort order, condition, row count.
        TableReadSorted("Log", "*", "LogDate DESC", logEvent, results);
        try
        {
            if (StaticData.DBType == "MSAccess")
            {
                reader = cmd.ExecuteReader();
                logTable.Load(reader);
            }

            if (StaticData.DBType == "MySQL")
            {
                mySQLreader = mySQLcmd.ExecuteReader();
                logTable.Load(mySQLreader);
            }
        }
        catch (Exception ex)
        {
            string myErrorCode = "#DB012";
            logExMessage = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                           "): " + ex.Message.ToString();
            logExFulltext = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                            "): " + ex.ToString();
            System.Windows.MessageBox.Show(
              ex.Message + errorMessagePleaseContactSupport + myErrorCode,
              "Error reading database (" + myErrorCode + ")",
              System.Windows.MessageBoxButton.OK,
              System.Windows.MessageBoxImage.Error);
        }

        CloseReader();
        CloseCon();
        if (!string.IsNullOrWhiteSpace(logExMessage))
        {
            Log.Write(Log.Level.Error, logExMessage, logExFulltext);
            logExMessage = string.Empty;
            logExFulltext = string.Empty;
        }
    }

    /// <summary>
    /// Gets user credentials from Database
    /// Write it to Userlogin Dictionary
    /// </summary>
    public static void GetUserData()
    {
        // Cleared first so users deactivated since the last call are dropped from the dictionary.
        UserLogin.Clear();
        try
        {
            Connect();
            TableRead("Users", "*");

            if (StaticData.DBType == "MSAccess")
            {
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // The test compares text with "yes", exactly and case-sensitively, so
                    // UserIsActive has to hold that text; a boolean column would give "True" from
                    // ToString and never match.
                    if (reader["UserIsActive"].ToString() == "yes")
                    {
                        // The as string casts yield null for NULL or non-text values.
                        // Dictionary.Add throws for a null key or a user name already present, and
                        // the catch below then ends the application.
                        UserLogin.Add(reader["UserName"] as string,
                                      reader["UserPW"] as string);
                        weHaveAUser = new User(reader["UserName"] as string, reader["RoleName"] as string);
                    }
                }
            }

            if (StaticData.DBType == "MySQL")
            {
                mySQLreader = mySQLcmd.ExecuteReader();
                while (mySQLreader.Read())
                {
                    if (mySQLreader["UserIsActive"].ToString() == "yes")
                    {
                        UserLogin.Add(mySQLreader["UserName"] as string,
                                      mySQLreader["UserPW"] as string);
                        weHaveAUser = new User(mySQLreader["UserName"] as string, mySQLreader["RoleName"] as string);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            string myErrorCode = "#DB013";
            logExMessage = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                           "): " + ex.Message.ToString();
            logExFulltext = GetCurrentMethod()?.ToString() + " (" + myErrorCode +
                            "): " + ex.ToString();
            System.Windows.MessageBox.Show(
              ex.Message + errorMessagePleaseContactSupport + myErrorCode,
              "Error reading database (" + myErrorCode + ")",
              System.Windows.MessageBoxButton.OK,
              System.Windows.MessageBoxImage.Error);
            // Shutdown asks the WPF application to end and then returns, so CloseReader and
            // CloseCon below still run.
            System.Windows.Application.Current.Shutdown();
        }

        CloseReader();
        CloseCon();
    }

    /// <summary>
    /// Open OleDbReader
    /// </summary>
    internal static void OpenReader()
    {
        // Positions the reader on the first row so ReadField can be called without a loop; the
        // result of Read is ignored, so with an empty result set the reader has no current row and
        // ReadField throws.
        if (StaticData.DBType == "MSAccess")
        {
            reader = cmd.ExecuteReader();
            reader.Read();
        }

        if (StaticData.DBType == "MySQL")
        {
            mySQLreader = mySQLcmd.ExecuteReader();
            mySQLreader.Read();
        }
    }

    /// <summary>
    /// read field from readers
    /// </summary>
    /// <param   name="dbField">
    /// Field to read
    /// </param>
    /// <returns>
    /// Value from field
    /// </returns>
    internal static string ReadField(string dbField)
    {
        // Reads a column of the current row as text; callers go through Connect, a TableRead
        // overload, OpenReader, ReadField, then CloseReader and CloseCon.
        if (StaticData.DBType == "MSAccess")
        {
            // A NULL column reads as an empty string, because DBNull.ToString returns one.
            return reader[dbField].ToString();
        }

        if (StaticData.DBType == "MySQL")
        {
            return mySQLreader[dbField].ToString();
        }

        // Reached only when DBType equals neither backend name, so callers can tell that case
        // apart from real data only by this text.
        return "Error";
    }

    /// <summary>
    /// Close open reader
    /// </summary>
    internal static void CloseReader()
    {
        // The null checks cover calls made before any ExecuteReader has stored a reader, such as
        // the early returns in the list builders.
        if (StaticData.DBType == "MSAccess" && reader is not null)
        {
            reader.Close();
        }

        if (StaticData.DBType == "MySQL" && mySQLreader is not null)
        {
            mySQLreader.Close();
        }
    }

    /// <summary>
    /// Close open DB Connection
    /// </summary>
    internal static void CloseCon()
    {
        // Closing a connection that is already closed does nothing in ADO.NET, so Connect and the
        // other methods call this without checking state first.
        if (StaticData.DBType == "MSAccess")
        {
            con.Close();
        }

        if (StaticData.DBType == "MySQL")
        {
            mySQLcon.Close();
        }
    }

    /// <summary>
    /// Get HamQTH Credentials from UserProfile (DB) into StaticData
    /// </summary>
    internal static void GetHamQTHCredentialsFromDB()
    {
        // Each row of MyCallSign overwrites the two StaticData values, so after the loop they hold
        // the last row's non-NULL values; a NULL column keeps whatever an earlier row or earlier
        // call stored.
        try
        {
            Connect();
            TableRead("MyCallSign", "*");
            if (StaticData.DBType == "MSAccess")
            {
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    if (reader["HamQTHuserName"] != DBNull.Value)
                    {
                        StaticData.hamQTHuser =
                          Convert.ToString(reader["HamQTHuserName"]);
                    }

                    if (reader["HamQTHuserPW"] != DBNull.Value)
                    {
                        StaticData.hamQTHpw =
                          Convert.ToString(reader["HamQTHuserPW"]);
                    }
                }
            }

            if (StaticData.DBType == "MySQL")
            {
                mySQLreader = mySQLcmd.ExecuteReader();
                while (mySQLreader.Read())
                {
                    if (mySQLreader["HamQTHuserName"] != DBNull.Value)
                    {
                        StaticData.hamQTHuser =
                          Convert.ToString(mySQLreader["HamQTHuserName"]);
                    }

                    if (mySQLreader["HamQTHuserPW"] != DBNull.Value)
                    {
                        StaticData.hamQTHpw =
                          Convert.ToString(mySQLreader["HamQTHuserPW"]);
                    }
                }
            }

            CloseReader();
            CloseCon();
        }
        catch (Exception ex)
        {
            // Reader and connection are closed on failure as well; this message has no #DB code
            // and nothing is written to Log.
            CloseReader();
            CloseCon();
            System.Windows.MessageBox.Show(
              "Error getting HamQTH credentials from database:\n " +
              ex.Message,
              "Error");
        }
    }

    /// <summary>
    /// Reads StartCount from the System table into StaticData.startCount; with several rows, the
    /// last non-NULL value wins.
    /// </summary>
    internal static void GetStartCountFromDB()
    {
        try
        {
            Connect();
            TableRead("System", "*");
            if (StaticData.DBType == "MSAccess")
            {
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    if (reader["StartCount"] != DBNull.Value)
                    {
                        // The (int) cast unboxes and needs the column to come back as a 32-bit
                        // integer exactly; a 16-bit or 64-bit column value throws
                        // InvalidCastException and ends in the catch below.
                        StaticData.startCount = (int) reader["StartCount"];
                    }
                }
            }

            if (StaticData.DBType == "MySQL")
            {
                mySQLreader = mySQLcmd.ExecuteReader();
                while (mySQLreader.Read())
                {
                    if (mySQLreader["StartCount"] != DBNull.Value)
                    {
                        // Same exact-type rule as the Access branch: the MySQL column has to be
                        // read as a 32-bit integer for the cast to succeed.
                        StaticData.startCount =
                          (int) mySQLreader["StartCount"];
                    }
                }
            }

            CloseReader();
            CloseCon();
        }
        catch (Exception)
        {
            // Any failure, including a failed cast, closes reader and connection and leaves
            // startCount unchanged, with no dialog and no log entry.
            CloseReader();
            CloseCon();
        }
    }
}
