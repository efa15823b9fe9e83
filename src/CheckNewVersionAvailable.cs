/*
 * Tells the user when StaticData.availableProgramVersion is newer than the running version, stores
 * that value in the System table, and opens the download page if the user answers Yes.
 */
using System;
using System.Diagnostics;
using System.Windows;

namespace ValmeZo
{
	static class CheckNewVersionAvailable
	{
		public static void FromWWW()
		{
			string internetProgramVersionAvailableString = StaticData.availableProgramVersion;
			Version installedProgramVersion = new Version(StaticData.programVersion);
			Version availableProgramVersion = new Version(internetProgramVersionAvailableString);
			// Version compares each part as a number, so "1.10" counts as newer than "1.9".
			// CompareTo returns 1 only when the available version is the newer one.
			if (availableProgramVersion.CompareTo(installedProgramVersion) == 1)
			{
				MessageBoxResult result = MessageBox.Show("ValmeZo Version " + StaticData.availableProgramVersion + "\nis available for Download.\n\n Do you want to go to the download website?", "Update available.", MessageBoxButton.YesNo, MessageBoxImage.Information);
				// The value is saved whichever answer the user gives, before the browser is
				// opened.
				DB.DataUpdate("System", "AvailableProgramVersion = '" + StaticData.availableProgramVersion + "';");
				DB.CloseCon();
				if (result == MessageBoxResult.Yes)
				{
					try
					{
						Process.Start("https://www.logsoftware.example/index.php/software/13-neues-projekt-valmezo");
					}
					catch (Exception ex)
					{
						MessageBox.Show(ex.Message.ToString(), "Error", MessageBoxButton.OK);
					}
				}
			}
		}
	}
}
