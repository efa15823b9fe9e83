using System.Windows;

namespace ValmeZo
{
	/// <summary>
	/// Interaction logic for About.xaml
	/// </summary>
	public partial class About : Window
	{
		public About()
		{
			InitializeComponent();
			// InitializeComponent must run first, because lblVersion and lblVersionText are null
			// until it builds the XAML tree. The version and last-update strings are joined with
			// no separator between them.
			lblVersion.Content = "Version " + StaticData.programVersion + StaticData.LastUpdated;
			lblVersionText.Content =
				"(c) 2020, 2021 by Alex Example XX0AAA\n\n" +
				"3rd party credits:\n" +
				"	- ADIF Import done with ADIFLib by Chris Sample XX0BBB\n" +
				"	- Icons made by Freepik from https://www.flaticon.com, iconuser01\n\n" +
				" *** You may copy and distribute this software, yet NOT sell it. ***\n\n" +
				"This software product is provided by the author 'as is' and 'with all faults.'\n" +
				"The author makes no representations or warranties of any kind concerning the\n" +
				"safety, suitability, inaccuracies, typographical errors, or other harmful com-\n" +
				"ponents of this product.There are inherent dangers in the use of any software,\n" +
				"and you are solely responsible for determining whether this software product\n" +
				"is compatible with your equipment and other software installed on your equip-\n" +
				"ment. You are also solely responsible for the protection of your equipment\n" +
				"and backup of your data, and the author(s) will not be liable for any damages\n" +
				"you may suffer in connection with using this application.";
		}
	}
}
