/*
 * Tests the aetcsoilmetaldiscrim dialog end to end. Each test builds a site holding a generated
 * text database and saved settings, then runs the dialog through a callback that presses OK. It
 * then reads the written Chi2 and _discrim channels back and checks their values at the two
 * anomalies. Settings must be written before Run, because the dialog starts from them. Run returns
 * the messages the dialog raised, so Assert.Empty means none appeared.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using GeoEngine.Core.GXNet;
using Ixritra.Desktop.GXNet;
using Ixritra.GX.CS.dalnoria;
using Xunit;

namespace geocsaetc_gxnet.Tests
{
	public class SoilMetalTests
	{
		// One line of 80 points 1 m apart on a soil background (10, 5, 2.5), with an anomaly shaped like the soil
		// at 20 to 22 m and one of another decay (0.2, 0.5, 1) at 60 to 62 m, as three channels and as one array channel.
		static string Database()
		{
			// Each CHANNEL line gives an element count, so each row carries the gate values twice:
			// as G1 to G3, and as the three-element Gates array. The trailing 1 on LINE L0 marks
			// the line selected.
			StringBuilder sb = new StringBuilder("CHANNEL X 1\nCHANNEL Y 1\nCHANNEL Time 1\nCHANNEL G1 1\nCHANNEL G2 1\nCHANNEL G3 1\nCHANNEL Gates 3\nLINE L0 1\n");
			for (int i = 0; i < 80; i++)
			{
				double[] g = { 10, 5, 2.5 };
				// The first anomaly is 6 × (10, 5, 2.5). The second is the background plus 50 ×
				// (0.2, 0.5, 1): 10+10, 5+25, 2.5+50.
				if (i >= 20 && i <= 22)
					g = new[] { 60, 30, 15.0 };
				if (i >= 60 && i <= 62)
					g = new[] { 20, 30, 52.5 };
				// Each row holds the fiducial, Y 0, Time equal to the fiducial, then the gates
				// twice.
				sb.AppendFormat("{0} 0 {0} {1} {2} {3} {1} {2} {3}\n", i, g[0], g[1], g[2]);
			}
			return sb.ToString();
		}

		static string Settings(Site hSite, string sCustom, params string[] Channels)
		{
			string sDatabase = hSite.Write("site.gdb", Database());
			hSite.Settings("AETCMETALSOLIDISCRIM", "DATABASE", sDatabase, "LINESTOPROCESS", "Selected lines", "TIME", "Time",
				"SMALLWINDOWSIZE", "3", "LARGEWINDOWSIZE", "10", "SMALLTIMEWINDOWSIZE", "1000", "TIMEWINDOWSIZE", "1000",
				"PROVIDECUSTOMSOILVECTOR", sCustom, "NUMDATACHANNELS", Channels.Length.ToString());
			// Keys run DATACHANNEL0 up to NUMDATACHANNELS−1. With no channels, only a count of 0
			// is stored.
			for (int i = 0; i < Channels.Length; i++)
				hSite.Settings("AETCMETALSOLIDISCRIM", "DATACHANNEL" + i, Channels[i]);
			return sDatabase;
		}

		static void PressOK(Form hForm)
		{
			Site.Get<Button>(hForm, "btnOK").PerformClick();
		}

		[Fact]
		public void OKWritesChi2AndDiscrimChannels()
		{
			using (Site hSite = new Site())
			{
				string sDatabase = Settings(hSite, "No", "G1", "G2", "G3");
				// Only the G2 value in the row at fiducial 40 becomes a dummy; the Gates copy in
				// that row is unchanged.
				File.WriteAllText(sDatabase, File.ReadAllText(sDatabase).Replace("\n40 0 40 10 5 2.5", "\n40 0 40 10 * 2.5"));	// a dummy G2 at 40 m
				Assert.Empty(hSite.Run(typeof(aetcsoilmetaldiscrim), PressOK));

				double[] rChi2 = Site.Column(sDatabase, "L0", "Chi2");
				// A near-zero misfit at 21 and a large one at 61 show that the default fit
				// explains the first anomaly but not the second.
				Assert.InRange(rChi2[21], 0, 0.02);
				Assert.InRange(rChi2[61], 0.3, 1);
				// what the soil vector does not explain: nothing at the first anomaly, much of the second
				Assert.InRange(Math.Abs(Site.Column(sDatabase, "L0", "G3_discrim")[21]), 0, 5);
				Assert.InRange(Site.Column(sDatabase, "L0", "G3_discrim")[61], 20, 50);
				// A single dummy input gate turns every output at that fiducial into a dummy.
				Assert.All(new[] { "Chi2", "G1_discrim", "G2_discrim", "G3_discrim" }, s => Assert.Equal(CSYS.rDUMMY, Site.Column(sDatabase, "L0", s)[40]));
				Assert.Contains("AETCMETALSOLIDISCRIM.PROVIDECUSTOMSOILVECTOR=No", File.ReadAllText(Path.Combine(hSite.Folder, "geocsaetc_gxnet.ini")));
			}
		}

		[Fact]
		public void TheCustomSoilVectorIsTheOneUsed()
		{
			using (Site hSite = new Site())
			{
				string sDatabase = Settings(hSite, "Yes", "G1", "G2", "G3");
				hSite.Write("soilvector.txt", "0.2 0.5 1\n");
				Assert.Empty(hSite.Run(typeof(aetcsoilmetaldiscrim), PressOK));

				double[] rChi2 = Site.Column(sDatabase, "L0", "Chi2");
				// With the custom vector (0.2, 0.5, 1), the roles of the two anomalies swap
				// compared with the default run.
				Assert.InRange(rChi2[61], 0, 0.001);
				Assert.InRange(rChi2[21], 0.3, 1);
			}
		}

		[Fact]
		public void AnArrayChannelGivesAnArrayDiscrimChannel()
		{
			using (Site hSite = new Site())
			{
				string sDatabase = Settings(hSite, "No", "Gates");
				Assert.Empty(hSite.Run(typeof(aetcsoilmetaldiscrim), PressOK));

				// The result holds one element array per fiducial, so it should have 80 rows of 3
				// values each.
				double[][] rDiscrim = Site.Values(sDatabase, "L0", "Gates_discrim");
				Assert.Equal(80, rDiscrim.Length);
				Assert.All(rDiscrim, r => Assert.Equal(3, r.Length));
				Assert.InRange(rDiscrim[61][2], 20, 50);
				Assert.InRange(Site.Column(sDatabase, "L0", "Chi2")[61], 0.3, 1);
			}
		}

		// Another database loaded after the chosen one is the desktop's current: the dialog still reads the chosen one.
		[Fact]
		public void TheChosenLoadedDatabaseIsTheOneRead()
		{
			using (Site hSite = new Site())
			{
				string sDatabase = Settings(hSite, "No");
				string sOther = hSite.Write("other.gdb", "CHANNEL X 1\nCHANNEL Y 1\nCHANNEL Time 1\nCHANNEL EM 1\nLINE L0 1\n0 0 0 1\n");
				// Loading sOther second makes it the desktop's current database. The finally block
				// unloads both even when an assertion fails.
				CEDB.Load(sDatabase);
				CEDB.Load(sOther);
				try
				{
					Assert.Empty(hSite.Run(typeof(aetcsoilmetaldiscrim), f =>
					{
						// Only the file name is entered, so the dialog has to resolve it to the
						// loaded database rather than to the current one.
						Site.Get<TextBox>(f, "tbDatabase").Text = "site.gdb";
						Site.Get<ComboBox>(f, "cmbTime").Text = "Time";
						Site.Select(f, "lbxDataChannels", "G1", "G2", "G3");
						PressOK(f);
					}));
				}
				finally
				{
					CEDB.UnLoad(sDatabase);
					CEDB.UnLoad(sOther);
				}
				Assert.InRange(Site.Column(sDatabase, "L0", "Chi2")[61], 0.3, 1);
			}
		}

		// The desktop has the database loaded: OK with no selected lines stops, and leaves it unlocked for the next OK.
		[Fact]
		public void NoSelectedLinesInTheLoadedDatabaseLeavesItUnlocked()
		{
			using (Site hSite = new Site())
			{
				string sDatabase = Settings(hSite, "No", "G1", "G2", "G3");
				File.WriteAllText(sDatabase, File.ReadAllText(sDatabase).Replace("LINE L0 1", "LINE L0 0"));
				CEDB.Load(sDatabase);
				try
				{
					// The first OK raises the only message. Switching to All lines lets the second
					// OK run, which can only succeed if the first attempt released the database.
					Assert.Equal(new[] { "There are no selected lines in the database." }, hSite.Run(typeof(aetcsoilmetaldiscrim), f =>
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
				Assert.InRange(Site.Column(sDatabase, "L0", "Chi2")[61], 0.3, 1);
			}
		}

		[Fact]
		public void AMissingSoilVectorFileAnsweredNoLeavesTheDatabaseAsItWas()
		{
			using (Site hSite = new Site())
			{
				string sDatabase = Settings(hSite, "Yes", "G1", "G2", "G3");
				string sText = File.ReadAllText(sDatabase);
				Assert.Equal(new[] { "You wish to provide a custom soil vector, but the input file \"soilvector.txt\" does not exist. Use defaults?" },
					hSite.Run(typeof(aetcsoilmetaldiscrim), PressOK, DialogResult.No));
				Assert.Equal(sText, File.ReadAllText(sDatabase));
			}
		}
	}
}
