/*
 * Loads the Bands table into two static dictionaries keyed by band ID that share the same Band
 * objects: FullBandCol holds every row read and BandCol only the active ones. LoadFromDB clears
 * both and connects, then runs the MS Access or MySQL branch that StaticData.DBType selects. Each
 * branch maps the columns to a Band and uses a default wherever the database holds null. A row
 * that fails to convert is shown in a message box and left out. MySQL row errors are gathered and
 * logged as one entry after the reader and connection are closed.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Reflection;
using System.Security.Policy;
using System.Windows;

namespace ValmeZo
{
	static class BandHandler
	{

		/// <summary>
		/// Active bands only; the same instances also appear in FullBandCol.
		/// </summary>
		public static Dictionary<long, Band> BandCol = new Dictionary<long, Band>();
		/// <summary>
		/// Every row that was read, active or not.
		/// </summary>
		public static Dictionary<long, Band> FullBandCol = new Dictionary<long, Band>();
		/// <summary>
		/// Collects MySQL-branch row errors across the loop; it is reset after being logged at the
		/// end of LoadFromDB.
		/// </summary>
		public static string logExMessage;
		public static string logExFulltext;

		public static void LoadFromDB()
		{
			// Clearing first lets a repeated call replace the contents; otherwise the first ID
			// already present would make Add throw.
			BandCol.Clear();
			FullBandCol.Clear();

			DB.Connect();
			DB.TableRead("Bands", "*");
			Band band;

			// If DBType is neither "MSAccess" nor "MySQL", neither branch runs and both
			// dictionaries stay empty.
			if (StaticData.DBType == "MSAccess")
			{

				// Read in the data records
				// Always call Read before accessing data.
				try
				{
					// If the command fails to execute, the error is shown with code #Band001 and
					// logged, and the method returns with both dictionaries empty.
					DB.reader = DB.cmd.ExecuteReader();
				}
				catch (Exception ex)
				{
					string errorCode = "#Band001";
					MessageBox.Show(ex.Message + DB.errorMessagePleaseContactSupport + errorCode, "Error reading database (" + errorCode + ")", MessageBoxButton.OK, MessageBoxImage.Error);
					Log.Write(Log.Level.Error, ex.Message, ex.ToString());
					return;
				}
				while (DB.reader.Read())
				{
					// Always call Read before accessing data.
					band = new Band();
					try
					{
						// Defensive programming recommendations say that we should check,
						// that a DataReader always contains the columns you expect.
						// From the database may come back other columns than specified by
						// this SQL query!
						// See also:
						// https://msdn.microsoft.com/en-us/library/system.data.idataerecord.aspx#Anchor_4
						if (DB.reader["ID"] != DBNull.Value) { band.BandID = Convert.ToInt64(DB.reader["ID"]); }
						else { band.BandID = 0; }
						if (DB.reader["Band"] != DBNull.Value) { band.BandName = Convert.ToString(DB.reader["Band"]); }
						else { band.BandName = string.Empty; }
						if (DB.reader["BandStartFreq"] != DBNull.Value) { band.BandStartFreq = Convert.ToDouble(DB.reader["BandStartFreq"]); }
						else { band.BandStartFreq = 0; }
						if (DB.reader["BandEndFreq"] != DBNull.Value) { band.BandEndFreq = Convert.ToDouble(DB.reader["BandEndFreq"]); }
						else { band.BandEndFreq = 0; }
						if (DB.reader["BandModified"] != DBNull.Value) { band.BandModified = Convert.ToDateTime(DB.reader["BandModified"]); }
						else { band.BandModified = DateTime.MinValue; }
						if (DB.reader["BandModifiedBy"] != DBNull.Value) { band.BandModifiedBy = Convert.ToString(DB.reader["BandModifiedBy"]); }
						else { band.BandModifiedBy = string.Empty; }
						// A null BandisActive or BandisPreselected counts as true, so such a band
						// ends up in BandCol.
						if (DB.reader["BandisActive"] != DBNull.Value) { band.BandisActive = Convert.ToBoolean(DB.reader["BandisActive"]); }
						else { band.BandisActive = true; }
						if (DB.reader["BandisPreselected"] != DBNull.Value) { band.BandisPreselected = Convert.ToBoolean(DB.reader["BandisPreselected"]); }
						else { band.BandisPreselected = true; }
					}
					catch (Exception ex)
					{
						string errorCode = "#Band002";
						string logExMessage = MethodBase.GetCurrentMethod()?.ToString() + " (" + errorCode + "): " + ex.Message.ToString();
						string logExFulltext = MethodBase.GetCurrentMethod()?.ToString() + " (" + errorCode + "): " + ex.ToString();
						Log.Write(Log.Level.Error, logExMessage, logExFulltext);
						MessageBox.Show(ex.Message + DB.errorMessagePleaseContactSupport + errorCode, "Error reading database (" + errorCode + ")", MessageBoxButton.OK, MessageBoxImage.Error);
						// In this branch a bad row is logged at once and skipped; the MySQL branch
						// instead gathers its errors into one entry written at the end.
						continue;
					}
					// Here the Adds sit outside the try, so a repeated ID makes Dictionary.Add
					// throw out of LoadFromDB instead of skipping the row.
					if (band.BandisActive == true)
					{
						BandCol.Add(band.BandID, band);
					}

					FullBandCol.Add(band.BandID, band);

				} // while Read
			} // if MS Access

			// Mirrors the Access branch using the MySQL reader and command; only the error codes
			// and the handling of row errors differ.
			if (StaticData.DBType == "MySQL")
			{
				// Read in the data records
				// Always call Read before accessing data.
				try
				{
					DB.mySQLreader = DB.mySQLcmd.ExecuteReader();
				}
				catch (Exception ex)
				{
					string errorCode = "#Band003";
					MessageBox.Show(ex.Message + DB.errorMessagePleaseContactSupport + errorCode, "Error reading database (" + errorCode + ")", MessageBoxButton.OK, MessageBoxImage.Error);
					Log.Write(Log.Level.Error, ex.Message, ex.ToString());
					return;
				}
				while (DB.mySQLreader.Read())
				{
					// Always call Read before accessing data.
					band = new Band();
					try
					{
						// Defensive programming recommendations say that we should check,
						// that a DataReader always contains the columns you expect.
						// From the database may come back other columns than specified by
						// this SQL query!
						// See also:
						// https://msdn.microsoft.com/en-us/library/system.data.idataerecord.aspx#Anchor_4
						if (DB.mySQLreader["ID"] != DBNull.Value) { band.BandID = Convert.ToInt64(DB.mySQLreader["ID"]); }
						else { band.BandID = 0; }
						if (DB.mySQLreader["Band"] != DBNull.Value) { band.BandName = Convert.ToString(DB.mySQLreader["Band"]); }
						else { band.BandName = string.Empty; }
						if (DB.mySQLreader["BandStartFreq"] != DBNull.Value) { band.BandStartFreq = Convert.ToDouble(DB.mySQLreader["BandStartFreq"]); }
						else { band.BandStartFreq = 0; }
						if (DB.mySQLreader["BandEndFreq"] != DBNull.Value) { band.BandEndFreq = Convert.ToDouble(DB.mySQLreader["BandEndFreq"]); }
						else { band.BandEndFreq = 0; }
						if (DB.mySQLreader["BandModified"] != DBNull.Value) { band.BandModified = Convert.ToDateTime(DB.mySQLreader["BandModified"]); }
						else { band.BandModified = DateTime.MinValue; }
						if (DB.mySQLreader["BandModifiedBy"] != DBNull.Value) { band.BandModifiedBy = Convert.ToString(DB.mySQLreader["BandModifiedBy"]); }
						else { band.BandModifiedBy = string.Empty; }
						if (DB.mySQLreader["BandisActive"] != DBNull.Value) { band.BandisActive = Convert.ToBoolean(DB.mySQLreader["BandisActive"]); }
						else { band.BandisActive = true; }
						if (DB.mySQLreader["BandisPreselected"] != DBNull.Value) { band.BandisPreselected = Convert.ToBoolean(DB.mySQLreader["BandisPreselected"]); }
						else { band.BandisPreselected = true; }

						// Here the Adds are inside the try, so a repeated ID is reported as
						// #Band004 just like a conversion error. An active duplicate fails on
						// BandCol and an inactive one on FullBandCol.
						if (band.BandisActive == true)
						{
							BandCol.Add(band.BandID, band);
						}

						FullBandCol.Add(band.BandID, band);
					}
					catch (Exception ex)
					{
						string errorCode = "#Band004";
						// Appends one line for each failed row; for example, two bad rows give two
						// newline-separated entries in a single log write.
						logExMessage += MethodBase.GetCurrentMethod()?.ToString() + " (" + errorCode + "): " + ex.Message.ToString() + "\n";
						logExFulltext += MethodBase.GetCurrentMethod()?.ToString() + " (" + errorCode + "): " + ex.ToString() + "\n";
						MessageBox.Show(ex.Message + DB.errorMessagePleaseContactSupport + errorCode, "Error reading database (" + errorCode + ")", MessageBoxButton.OK, MessageBoxImage.Error);
					}
				} // while Read
			}

			// Closes the reader and connection once reading is finished, before any gathered
			// errors are logged.
			DB.CloseReader();
			DB.CloseCon();
			// Only the MySQL branch writes these static fields, because the Access branch's catch
			// declares locals with the same names. Resetting the fields means the next call does
			// not log old errors again.
			if (!string.IsNullOrWhiteSpace(logExMessage))
			{
				Log.Write(Log.Level.Error, logExMessage, logExFulltext);
				logExMessage = string.Empty;
				logExFulltext = string.Empty;
			}
		}
	}
}
