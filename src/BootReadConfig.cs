/*
 * Parses key=value lines from the file named by StaticData.DBconfigFile into StaticData fields,
 * then derives the database folder and file name from the Path value, builds a timestamped backup
 * file name and picks a provider string from the database type. The LatestVersion value is kept
 * privately here and served by GetLatestVersionInfo, so GetData must run first for a configured
 * version to be returned.
 */
using System;
using System.IO;

namespace ValmeZo
{
    /// <summary>
    /// Reads the database configuration (config\Boot.cfg) into StaticData
    /// </summary>
    static class BootReadConfig
    {
        private static string latestVersion = string.Empty;

        internal static void GetData()
        {
            // Reset before reading so a LatestVersion key removed from the file does not leave an
            // earlier value behind on a reread.
            latestVersion = string.Empty;
            foreach (string line in File.ReadAllLines(StaticData.DBconfigFile))
            {
                // Splitting at the first '=' keeps later '=' signs in the value, so "UserPW=a=b"
                // gives key "UserPW" and value "a=b"; lines without '=' are skipped.
                int separator = line.IndexOf('=');
                if (separator < 0)
                {
                    continue;
                }
                string value = line.Substring(separator + 1).Trim();
                // Keys must match exactly after trimming; unknown keys are ignored and a repeated
                // key keeps its last value.
                switch (line.Substring(0, separator).Trim())
                {
                    case "Type":
                        StaticData.DBType = value;
                        break;
                    case "Path":
                        StaticData.dataSourceString = value;
                        break;
                    case "ACCDBbackupLocation":
                        StaticData.accdBackupPath = value;
                        break;
                    case "MySQLServer":
                        StaticData.mySQLdbServer = value;
                        break;
                    case "MySQLServerPort":
                        StaticData.mySQLdbServerPort = value;
                        break;
                    case "MyMySQLDBName":
                        StaticData.mySQLdbName = value;
                        break;
                    case "UserName":
                        StaticData.dbUserName = value;
                        break;
                    case "UserPW":
                        StaticData.dbUserPw = value;
                        break;
                    case "LatestVersion":
                        latestVersion = value;
                        break;
                }
            }

            // With Path "C:\data\app.accdb", accdbPath becomes "C:\data" and accdbName
            // "app.accdb"; an empty Path leaves both unchanged.
            if (!string.IsNullOrEmpty(StaticData.dataSourceString))
            {
                StaticData.accdbPath = Path.GetDirectoryName(StaticData.dataSourceString);
                StaticData.accdbName = Path.GetFileName(StaticData.dataSourceString);
            }
            // The name follows Backup_yyyy-MM-dd_HHmmss_name and is built even when no Path was
            // read.
            StaticData.accdbBackupFile = "Backup_" + DateTime.Now.ToString("yyyy-MM-dd_HHmmss") + "_" + StaticData.accdbName;
            SetProviderString();
        }

        /// <summary>
        /// Sets the provider of the database type
        /// </summary>
        internal static void SetProviderString()
        {
            // Any type other than these two leaves providerString as it was.
            switch (StaticData.DBType)
            {
                case "MSAccess":
                    StaticData.providerString = "Microsoft.ACE.OLEDB.12.0;";
                    break;
                case "MySQL":
                    StaticData.providerString = "SQLOLEDB;";
                    break;
            }
        }

        /// <summary>
        /// Falls back to the program's own version when no LatestVersion value was read.
        /// </summary>
        internal static string GetLatestVersionInfo()
        {
            return string.IsNullOrEmpty(latestVersion) ? StaticData.programVersion : latestVersion;
        }
    }
}
