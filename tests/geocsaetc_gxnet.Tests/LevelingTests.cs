/*
 * Tests of the aetclevelingemdata dialog. Each test builds a database text with Database, writes
 * it and the AETCLEVELINGEMDATA settings into a Site folder, and runs the dialog, mostly by
 * pressing OK. It then reads the channels back. The tests check the dialog's initial state, each
 * method's level, line selection, array channels, file naming, a loaded database, and that an
 * invalid window leaves the file untouched.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Ixritra.Desktop.GXNet;
using Ixritra.GX.CS.dalnoria;
using Xunit;

namespace geocsaetc_gxnet.Tests
{
	public class LevelingTests
	{
		// Lines of points 1 m apart along X, one second apart; value(line, i) gives EM and the three gates (EM, EM/2, EM/4).
		static string Database(int iPoints, Func<int, int, double> value, params bool[] Selected)
		{
			// Gates is an array channel of three elements per point.
			StringBuilder sb = new StringBuilder("CHANNEL X 1\nCHANNEL Y 1\nCHANNEL Time 1\nCHANNEL EM 1\nCHANNEL Gates 3\n");
			for (int l = 0; l < Selected.Length; l++)
			{
				// The number after the line name is its selection flag: 1 selected, 0 not.
				sb.Append("LINE L" + l + " " + (Selected[l] ? "1" : "0") + "\n");
				for (int i = 0; i < iPoints; i++)
				{
					double v = value(l, i);
					sb.AppendFormat("{0} {1} {2} {3} {3} {4} {5}\n", i, 100 * l, 1000 * l + i, v, v / 2, v / 4);
				}
			}
			return sb.ToString();
		}

		static void Settings(Site hSite, string sDatabase, string sMethod, string sLines, params string[] Channels)
		{
			// NUMDATACHANNELS gives the count, and DATACHANNEL0 onward then name each chosen
			// channel.
			hSite.Settings("AETCLEVELINGEMDATA", "DATABASE", sDatabase, "LINESTOPROCESS", sLines, "TIME", "Time",
				"LEVELINGMETHOD", sMethod, "SMALLWINDOWSIZE", "0", "LARGEWINDOWSIZE", "10", "SMALLTIMEWINDOWSIZE", "1000",
				"TIMEWINDOWSIZE", "1000", "TRIANGLESIZE", "4", "BINSIZE", "1", "NUMDATACHANNELS", Channels.Length.ToString());
			for (int i = 0; i < Channels.Length; i++)
				hSite.Settings("AETCLEVELINGEMDATA", "DATACHANNEL" + i, Channels[i]);
		}

		static void PressOK(Form hForm)
		{
			// A disabled button ignores PerformClick, so the check makes a blocked OK fail the
			// test.
			Assert.True(Site.Get<Button>(hForm, "btnOK").Enabled);
			Site.Get<Button>(hForm, "btnOK").PerformClick();
		}

		[Fact]
		public void DialogOpensWithWhatItsLastRunSaved()
		{
			using (Site hSite = new Site())
			{
				// Three points valued 0, 1 and 2 on one selected line; only the saved settings
				// matter here.
				string sDatabase = hSite.Write("site.gdb", Database(3, (l, i) => i, true));
				Settings(hSite, sDatabase, "Mode", "All lines", "EM");
				string[] Channels = null, Selected = null;
				string sTime = null, sMethod = null, sLines = null, sBinSize = null;
				hSite.Run(typeof(aetclevelingemdata), f =>
				{
					Channels = Site.Get<ComboBox>(f, "cmbTime").Items.Cast<string>().ToArray();
					Selected = Site.Get<ListBox>(f, "lbxDataChannels").SelectedItems.Cast<string>().ToArray();
					sTime = Site.Get<ComboBox>(f, "cmbTime").Text;
					sMethod = Site.Get<ComboBox>(f, "cmbLevelingMethod").Text;
					sLines = Site.Get<ComboBox>(f, "cmbLinesToProcess").Text;
					sBinSize = Site.Get<TextBox>(f, "tbBinSize").Text;
				});
				// The database declares X, Y, Time, EM, Gates, so the expected list means the
				// combo holds every channel sorted by name.
				Assert.Equal(new[] { "EM", "Gates", "Time", "X", "Y" }, Channels);
				Assert.Equal(new[] { "EM" }, Selected);
				Assert.Equal(new[] { "Time", "Mode", "All lines", "1" }, new[] { sTime, sMethod, sLines, sBinSize });
			}
		}

		[Fact]
		public void OKLevelsTheChosenChannel()
		{
			using (Site hSite = new Site())
			{
				// an offset that grows along the line, and a short anomaly of 50 at 49 to 51 m
				string sDatabase = hSite.Write("site.gdb", Database(100, (l, i) => 100 + 0.5 * i + (i >= 49 && i <= 51 ? 50 : 0), true));
				Settings(hSite, sDatabase, "Mean", "Selected lines", "EM");
				// Written after Settings, this replaces the SMALLWINDOWSIZE of 0 with 3.
				hSite.Settings("AETCLEVELINGEMDATA", "SMALLWINDOWSIZE", "3");
				Assert.Empty(hSite.Run(typeof(aetclevelingemdata), PressOK));

				double[] rEM = Site.Column(sDatabase, "L0", "EM");
				// Points 15 to 34 and 65 to 84 lie away from the line ends and the anomaly, where
				// only the ramp remains to remove.
				foreach (int i in Enumerable.Range(15, 20).Concat(Enumerable.Range(65, 20)))
					Assert.InRange(rEM[i], -0.01, 0.01);
				// At point 50 the raw value is 100 + 0.5 * 50 + 50 = 175, so subtracting the
				// ramp's 125 leaves 50.
				Assert.InRange(rEM[50], 49.99, 50.01);
				// The first gate equals the raw EM, 175, because only EM was chosen.
				Assert.Equal(175, Site.Column(sDatabase, "L0", "Gates")[50]);	// the channels not chosen stay
				Assert.Contains("LEVELINGMETHOD=Mean", File.ReadAllText(Path.Combine(hSite.Folder, "geocsaetc_gxnet.ini")));
			}
		}

		// Every other point of the line is a neighbour: at point 3 the level of {3, 3, 3, 3, 7, 9}, at point 0 that of {3, 3, 50, 3, 7, 9}.
		[Theory]
		[InlineData("Minimum", 47, 0)]
		[InlineData("Mode", 46.5, -0.5)]
		public void EachMethodSubtractsItsOwnLevel(string sMethod, double rAnomaly, double rFirst)
		{
			using (Site hSite = new Site())
			{
				// For Minimum, both neighbourhoods have a least value of 3, so point 3 gives 50 -
				// 3 = 47 and point 0 gives 3 - 3 = 0. The Mode figures mean a level of 3.5 at both
				// points: 50 - 3.5 = 46.5 and 3 - 3.5 = -0.5.
				double[] rValues = { 3, 3, 3, 50, 3, 7, 9 };
				string sDatabase = hSite.Write("site.gdb", Database(7, (l, i) => rValues[i], true));
				Settings(hSite, sDatabase, sMethod, "Selected lines", "EM");
				Assert.Empty(hSite.Run(typeof(aetclevelingemdata), PressOK));

				double[] rEM = Site.Column(sDatabase, "L0", "EM");
				Assert.Equal(rAnomaly, rEM[3], 6);
				Assert.Equal(rFirst, rEM[0], 6);
			}
		}

		[Theory]
		[InlineData("Selected lines", false)]
		[InlineData("All lines", true)]
		public void LinesToProcessChoosesTheLines(string sLines, bool bUnselectedLeveled)
		{
			using (Site hSite = new Site())
			{
				// L0 is selected and L1 is not, and both alternate 10, 11, 10, 11, 10. Their
				// minimum of 10 gives 0, 1, 0, 1, 0.
				string sDatabase = hSite.Write("site.gdb", Database(5, (l, i) => 10 + i % 2, true, false));
				Settings(hSite, sDatabase, "Minimum", sLines, "EM");
				Assert.Empty(hSite.Run(typeof(aetclevelingemdata), PressOK));

				Assert.Equal(new double[] { 0, 1, 0, 1, 0 }, Site.Column(sDatabase, "L0", "EM"));
				Assert.Equal(bUnselectedLeveled ? new double[] { 0, 1, 0, 1, 0 } : new double[] { 10, 11, 10, 11, 10 }, Site.Column(sDatabase, "L1", "EM"));
				Assert.Contains("LINE L1 0", File.ReadAllText(sDatabase));	// the selection is put back
			}
		}

		[Fact]
		public void AnArrayChannelIsLeveledElementByElement()
		{
			using (Site hSite = new Site())
			{
				// EM alternates 8 and 12, so the gates are (8, 4, 2) and (12, 6, 3). The minimum
				// of each element is subtracted, giving (0, 0, 0) and (4, 2, 1), while the
				// unchosen EM keeps its values.
				string sDatabase = hSite.Write("site.gdb", Database(5, (l, i) => 8 + 4 * (i % 2), true));
				Settings(hSite, sDatabase, "Minimum", "Selected lines", "Gates");
				Assert.Empty(hSite.Run(typeof(aetclevelingemdata), PressOK));

				double[][] rGates = Site.Values(sDatabase, "L0", "Gates");
				Assert.Equal(new double[] { 0, 0, 0 }, rGates[0]);
				Assert.Equal(new double[] { 4, 2, 1 }, rGates[1]);
				Assert.Equal(new double[] { 8, 12, 8, 12, 8 }, Site.Column(sDatabase, "L0", "EM"));
			}
		}

		[Fact]
		public void ADatabaseNamedWithACapitalExtensionKeepsTheChosenChannels()
		{
			using (Site hSite = new Site())
			{
				// The extension is in capitals, .GDB.
				string sDatabase = hSite.Write("site.GDB", Database(5, (l, i) => 10 + i % 2, true));
				Settings(hSite, sDatabase, "Minimum", "Selected lines", "EM");
				Assert.Empty(hSite.Run(typeof(aetclevelingemdata), PressOK));
				Assert.Equal(new double[] { 0, 1, 0, 1, 0 }, Site.Column(sDatabase, "L0", "EM"));
			}
		}

		// The desktop has the database loaded: OK with no selected lines stops, and leaves it unlocked for the next OK.
		[Fact]
		public void NoSelectedLinesInTheLoadedDatabaseLeavesItUnlocked()
		{
			using (Site hSite = new Site())
			{
				string sDatabase = hSite.Write("site.gdb", Database(5, (l, i) => 10 + i % 2, false));
				Settings(hSite, sDatabase, "Minimum", "Selected lines", "EM");
				// The database is loaded as the desktop would have it. The unload in finally runs
				// even when an assert fails.
				CEDB.Load(sDatabase);
				try
				{
					// Only one message shows. The first OK finds no selected line, and the second,
					// with All lines, must run on the same database without a message.
					Assert.Equal(new[] { "There are no selected lines in the database." }, hSite.Run(typeof(aetclevelingemdata), f =>
					{
						PressOK(f);
						Site.Get<ComboBox>(f, "cmbLinesToProcess").Text = "All lines";
						PressOK(f);
					}));
				}
				finally
				{
					CEDB.UnLoad(sDatabase);
				}
				// The second OK has leveled L0 by its minimum of 10.
				Assert.Equal(new double[] { 0, 1, 0, 1, 0 }, Site.Column(sDatabase, "L0", "EM"));
			}
		}

		[Fact]
		public void AWindowSizeThatIsNotANumberLeavesTheDatabaseAsItWas()
		{
			using (Site hSite = new Site())
			{
				// The text is kept so the file can be compared character for character afterwards.
				string sText = Database(5, (l, i) => i, true);
				string sDatabase = hSite.Write("site.gdb", sText);
				Settings(hSite, sDatabase, "Mean", "Selected lines", "EM");
				// A value that cannot be read as a number must stop OK before any channel is
				// written.
				hSite.Settings("AETCLEVELINGEMDATA", "LARGEWINDOWSIZE", "ten");
				Assert.Equal(new[] { "The \"Size of large distance window\" must be a number." }, hSite.Run(typeof(aetclevelingemdata), PressOK));
				Assert.Equal(sText, File.ReadAllText(sDatabase));
			}
		}
	}
}
