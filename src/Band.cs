/*
 * Holds one row of the Bands table as BandHandler fills it: name, frequency range, last-change
 * details, and the active and preselected flags.
 */
using System;

namespace ValmeZo
{
	class Band
	{
		//declare attributes for DataLoader
		public long BandID { get; set; }
		public string BandName { get; set; }
		public double BandStartFreq { get; set; }
		public double BandEndFreq { get; set; }
		public DateTime BandModified { get; set; }
		public string BandModifiedBy { get; set; }
		public bool BandisActive { get; set; }
		public bool BandisPreselected { get; set; }

		public Band()
		{

		}
	}
}
