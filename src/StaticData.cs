/*
 * Holds program-wide settings and state as static members: about and credit texts, database
 * configuration and connection fields, online lookup credentials, change and error flags, and user
 * and environment details. Some values are filled at type initialization from the running process,
 * such as the Windows account and the assembly version. The mutable members start empty or at
 * defaults and are meant to be overwritten at run time.
 */
using System;
using System.Reflection;
using System.Security.Principal;

namespace ValmeZo
{
    static class StaticData
    {
        /// <summary>
        /// lastUpdated begins with a newline, so it can be appended directly after another line of
        /// text.
        /// </summary>
        private const string copyRightBy = "(c) 2020, 2021 by Alex Example N0CALL";
        private const string lastUpdated = "\nLast update: 2021-08-28";
        internal static string LastUpdated => lastUpdated;
        internal static string CopyRightBy => copyRightBy;
        /// <summary>
        /// Built at compile time by concatenation; the \n and \t escapes lay it out as a multi-line
        /// dialog text with indented credit lines.
        /// </summary>
        internal const string VersionText =
        "(c) 2020, 2021 by Alex Example N0CALL" +
        "\n\n3rd party credits:" +
        "\n\t- ADIF Import done with ADIFLib by Sam Sample N0LIB" +
        "\n\t- Icons made by Freepik from https://www.flaticon.com, iconartist42" +
        "\n\n *** You may copy and distribute this software, yet NOT sell it. ***" +
        "\n\nThis software product is provided by the author 'as is' and 'with all faults.'" +
        "\nThe author makes no representations or warranties of any kind concerning the" +
        "\nsafety, suitability, inaccuracies, typographical errors, or other harmful com-" +
        "\nponents of this product.There are inherent dangers in the use of any software," +
        "\nand you are solely responsible for determining whether this software product" +
        "\nis compatible with your equipment and other software installed on your equip-" +
        "\nment. You are also solely responsible for the protection of your equipment" +
        "\nand backup of your data, and the author(s) will not be liable for any damages" +
        "\nyou may suffer in connection with using this application.";

        internal const string helpFile = "https://logbook.example/index.php/software/beschreibungen/14-valmezo-hilfe-beschreibung";
        internal const string changeLogFile = "https://logbook.example/index.php/software/changelogs/12-valmezo-changelog";

        //Datenbank Struktur, Abfrage und Update
        public static int RequiredDBversion = 5;
        /// <summary>
        /// Starts below RequiredDBversion, so any comparison made before this value is updated
        /// treats the database as outdated.
        /// </summary>
        public static int ActualDBversion = 1;
        /// <summary>
        /// A relative path, so it resolves against the process's current working directory, not
        /// necessarily the program folder.
        /// </summary>
        public static string DBconfigFile = @"config\Boot.cfg";
        internal static string DBType = string.Empty;

        /// <summary>
        /// All connection fields start as string.Empty rather than null until they are assigned.
        /// </summary>
        internal static string providerString = string.Empty;
        internal static string dataSourceString = string.Empty;
        internal static string mySQLdbServer = string.Empty;
        internal static string mySQLdbServerPort = string.Empty;
        internal static string mySQLdbName = string.Empty;
        internal static string dbUserName = string.Empty;
        internal static string dbUserPw = string.Empty;

        /// <summary>
        /// Matches any file name with any extension.
        /// </summary>
        internal static string stdFileExt = "*.*";
        internal static string accdbPath = string.Empty;
        internal static string accdbName = string.Empty;
        internal static string accdBackupPath = string.Empty;
        internal static string accdbBackupFile = string.Empty;

        internal static bool isAlphaVersion = false;
        internal static bool isBetaVersion = true;

        /// <summary>
        /// The HamQTH lookup starts enabled and the QRZ.com lookup starts disabled; the HamQTH
        /// user, password and session ID start empty.
        /// </summary>
        internal static bool hamQTHdoesWork = true;
        internal static string hamQTHuser = string.Empty;
        internal static string hamQTHpw = string.Empty;
        internal static string hamQTHsessionID = string.Empty;

        internal static bool qrzCOMdoesWork = false;

        internal static bool ignoreUserLogin = false;

        /// <summary>
        /// Ends with a newline, so an error number appended to it appears on its own line.
        /// </summary>
        internal static string errorMessagePleaseContactSupport = "\n Please contact support@logbook.example by mail\n and send this error Message\n as well as the error Number:\n";
        /// <summary>
        /// These change flags start false and are only static booleans, so they stay set until
        /// something resets them.
        /// </summary>
        internal static bool bandSettingsChanged = false;
        internal static bool modeSettingsChanged = false;
        internal static bool dxccSettingsChanged = false;

        internal static bool gotError = false;

        /// <summary>
        /// Start as "System" until replaced; they are separate from the two Windows account names
        /// below.
        /// </summary>
        internal static string UserName = "System";
        internal static string UserRole = "System";
        /// <summary>
        /// These initializers run once, when StaticData is first accessed. Environment.UserName
        /// gives only the account name, while WindowsIdentity.GetCurrent().Name usually includes
        /// the domain or machine prefix.
        /// </summary>
        internal static string systemShortUserName = Environment.UserName;
        internal static string systemUserName = WindowsIdentity.GetCurrent().Name;
        /// <summary>
        /// Version.ToString gives the four-part major.minor.build.revision form.
        /// </summary>
        internal static string programVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        internal static string ExportFile = "ValmeZo_Export";
        /// <summary>
        /// Resolves to the current user's Desktop folder.
        /// </summary>
        internal static string standardExportPathFromConfigFile = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

        internal static string GetDXCCinfoFrom = "https://github.com/example-user/cqrlog/blob/master/ctyfiles/Country.tab";
        /// <summary>
        /// Stored as a char, so it can be passed directly to string.Split.
        /// </summary>
        internal static char GetDXCCinfoSplitCharacter = '|';        

        internal static string WebRXurl = "http://websdr.org/";
        internal static string APRSportal = "https://aprs.fi/";        

        public static int startCount = 1;
        /// <summary>
        /// Static fields are initialized in textual order, so programVersion is already set here;
        /// moving this line above programVersion would copy null.
        /// </summary>
        public static string availableProgramVersion = programVersion;
    }
}
