/*
 * Loads the Users, Roles and System tables into static dictionaries and a StaticData flag. Every
 * loader goes through ReadTable, which connects and opens a reader for the configured database
 * type, and ends with CloseTable, which releases both.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace ValmeZo
{
    /// <summary>
    /// Users, roles and the ignore-login flag from the database
    /// </summary>
    static class UserAction
    {
        internal static Dictionary<int, User> UserList = new Dictionary<int, User>();
        internal static Dictionary<int, string> rolesList = new Dictionary<int, string>();

        internal static void GetAllUsers()
        {
            // Cleared first so a repeated call reloads the users instead of failing on IDs already
            // present.
            UserList.Clear();
            IDataReader reader = ReadTable("Users");
            while (reader.Read())
            {
                // Add throws on a duplicate ID; "as string" gives null for NULL or non-text
                // columns.
                UserList.Add(Convert.ToInt32(reader["ID"]),
                    new User(reader["UserName"] as string, reader["RoleName"] as string, reader["UserIsActive"] as string));
            }
            CloseTable();
        }

        internal static void GetRoles()
        {
            rolesList.Clear();
            IDataReader reader = ReadTable("Roles");
            while (reader.Read())
            {
                rolesList.Add(Convert.ToInt32(reader["ID"]), reader["RoleName"] as string);
            }
            CloseTable();
        }

        internal static void CheckIgnoreUserCredentials()
        {
            IDataReader reader = ReadTable("System");
            while (reader.Read())
            {
                // Each row overwrites the flag, so the last row wins; NULL counts as false and an
                // empty table leaves the flag unchanged.
                StaticData.ignoreUserLogin = reader["IgnoreUserLogin"] != DBNull.Value && Convert.ToBoolean(reader["IgnoreUserLogin"]);
            }
            CloseTable();
        }

        /// <summary>
        /// Opens the reader of the configured database type on all rows of tableName
        /// </summary>
        private static IDataReader ReadTable(string tableName)
        {
            DB.Connect();
            DB.TableRead(tableName, "*");
            // Any type other than "MSAccess" takes the MySQL path; the reader is stored in DB so
            // CloseReader can reach it.
            if (StaticData.DBType == "MSAccess")
            {
                return DB.reader = DB.cmd.ExecuteReader();
            }
            return DB.mySQLreader = DB.mySQLcmd.ExecuteReader();
        }

        private static void CloseTable()
        {
            // The reader is closed before its connection.
            DB.CloseReader();
            DB.CloseCon();
        }
    }
}
