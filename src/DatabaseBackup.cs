/*
 * Copies the database file named by StaticData.dataSourceString into the backup folder by running
 * a hidden cmd copy /b, which copies the bytes unchanged.
 */
using System;
using System.Diagnostics;

namespace ValmeZo
{
	/// <summary>
	/// Saves a copy of the *.accdb file to the backup folder
	/// </summary>

	static class BackupACCDB
	{
		internal static void CreateCopy()
		{
			string newFilename = StaticData.accdBackupPath + @"\" + StaticData.accdbBackupFile;
			Process p = new Process();
			ProcessStartInfo si = new ProcessStartInfo()
			{
				WindowStyle = ProcessWindowStyle.Hidden,
				FileName = "cmd.exe",
				Arguments = "/C copy /b \"" + StaticData.dataSourceString + "\" \"" + newFilename + "\"",
			};
			p.StartInfo = si;
			// Start returns without waiting, so the log entry is written while the copy may still
			// be running, and it records no result.
			p.Start();
			string log = "ACCDB Backup created: " + newFilename + " / " + DateTime.Now.ToString();
			Log.Write(Log.Level.Application, log);
		}

		internal static void DatabaseUpdateCopy()
		{
			// Each timestamp part is zero-padded with d2 (month 3 becomes 03), so the names sort
			// by time and each second gives a new name.
			string newFilename = StaticData.accdBackupPath + @"\Backup_during_update_" + DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString("d2") + "-" + DateTime.Now.Day.ToString("d2") + "_" + DateTime.Now.Hour.ToString("d2") + DateTime.Now.Minute.ToString("d2") + DateTime.Now.Second.ToString("d2") + ".accdb";
			Process p = new Process();
			ProcessStartInfo si = new ProcessStartInfo()
			{
				WindowStyle = ProcessWindowStyle.Hidden,
				FileName = "cmd.exe",
				Arguments = "/C copy /b \"" + StaticData.dataSourceString + "\" \"" + newFilename + "\"",
			};
			p.StartInfo = si;
			p.Start();
			// Waiting makes the copy finish before the update goes on, and lets ExitCode (0 means
			// success) choose the log text.
			p.WaitForExit();
			string log = (p.ExitCode == 0 ? "ACCDB Backup created" : "ACCDB Backup FAILED") + " before updating database to V" + StaticData.RequiredDBversion.ToString() + ": " + newFilename + " / " + DateTime.Now.ToString();
			Log.Write(Log.Level.Application, log);
		}

	}
}
