/*
 * Checks that BootReadConfig.GetData reads the key=value file named by StaticData.DBconfigFile
 * into the static StaticData fields. One test uses a MySQL setup and the other an MS Access setup.
 * Both write to the same static fields.
 */
using System.IO;
using Xunit;

namespace ValmeZo.Tests
{
    public class BootReadConfigTests
    {
        [Fact]
        public void GetDataSetsWhatDBConnectUses()
        {
            string configFile = Path.GetTempFileName();
            // One setting per line. For MySQL the Path and backup values stay empty.
            File.WriteAllText(configFile, "Type=MySQL\nPath=\nACCDBbackupLocation=\nMySQLServer=db.local\nMySQLServerPort=3307\n" +
                                          "MyMySQLDBName=logbook\nUserName=ham\nUserPW=secret\nLatestVersion=9.1.0.0");
            StaticData.DBconfigFile = configFile;

            BootReadConfig.GetData();

            Assert.Equal("MySQL", StaticData.DBType);
            Assert.Equal("SQLOLEDB;", StaticData.providerString);
            Assert.Equal("db.local", StaticData.mySQLdbServer);
            Assert.Equal("3307", StaticData.mySQLdbServerPort);
            Assert.Equal("logbook", StaticData.mySQLdbName);
            Assert.Equal("ham", StaticData.dbUserName);
            Assert.Equal("secret", StaticData.dbUserPw);
            // LatestVersion given in the file is returned as it is.
            Assert.Equal("9.1.0.0", BootReadConfig.GetLatestVersionInfo());
            File.Delete(configFile);
        }

        [Fact]
        public void AnAccessConfigGivesTheAccessProviderAndFileAndTheInstalledVersion()
        {
            string configFile = Path.GetTempFileName();
            // Path holds the whole database file path. The asserts below show that GetData splits
            // it into a directory and a file name.
            string accessFile = Path.Combine(Path.GetTempPath(), "logbook", "ValmeZo.accdb");
            File.WriteAllText(configFile, "Type=MSAccess\nPath=" + accessFile + "\nACCDBbackupLocation=backup");
            StaticData.DBconfigFile = configFile;

            BootReadConfig.GetData();

            Assert.Equal("Microsoft.ACE.OLEDB.12.0;", StaticData.providerString);
            Assert.Equal(Path.Combine(Path.GetTempPath(), "logbook"), StaticData.accdbPath);
            Assert.Equal("ValmeZo.accdb", StaticData.accdbName);
            // Only the ending is fixed: the backup name is "_" followed by the database file name,
            // after whatever prefix GetData adds.
            Assert.EndsWith("_ValmeZo.accdb", StaticData.accdbBackupFile);
            // With no LatestVersion line, the installed program version is returned.
            Assert.Equal(StaticData.programVersion, BootReadConfig.GetLatestVersionInfo());
            File.Delete(configFile);
        }
    }
}
