/*
 * Tests of the dalnoriaClusterParams dialog, each run in a fresh Site folder. A test writes a
 * synthetic UTM site database and the dialog's saved AETCCLUSTERPARAMS settings, then starts the
 * dialog through Site.Run. Its callback presses buttons or fills boxes once the dialog shows. The
 * test then checks the message-box texts Run returns, the target database, the settings file or
 * the boxes' text.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Ixritra.GX.CS.dalnoria;
using Xunit;

namespace geocsaetc_gxnet.Tests
{
	public class AutoPickTests
	{
		/// <summary>
		/// The site's corner in UTM metres; the expected target positions are these plus the peak
		/// offsets.
		/// </summary>
		const double X0 = 500000, Y0 = 4800000;

		// A 20 m square site in UTM zone 17 N, 40 lines of 40 points 0.5 m apart: a quiet background of 1 +- 0.05,
		// and, with bPeaks, two groups of strong readings at (5, 5) and (15, 15) m from the corner.
		static string Database(bool bPeaks)
		{
			// A fixed seed gives the same noise on every run, so the picked peaks do not move from
			// run to run.
			Random hRandom = new Random(1);
			// The X channel's header names the projection UTM17N, which the site-centre test needs
			// to turn X and Y into longitude and latitude.
			StringBuilder sb = new StringBuilder("CHANNEL X 1 UTM17N\nCHANNEL Y 1\nCHANNEL Sensor 1\n");
			for (int k = 0; k < 40; k++)
			{
				sb.Append("LINE L" + k + " 1\n");
				for (int j = 0; j < 40; j++)
				{
					// Line k runs along y, so x and y each span 0 to 19.5 m. NextDouble lies in
					// [0, 1), which keeps the noise within 1 +- 0.05.
					double x = 0.5 * k, y = 0.5 * j, v = 1 + 0.1 * (hRandom.NextDouble() - 0.5);
					if (bPeaks)
						v += 50 * Math.Exp(-((x - 5) * (x - 5) + (y - 5) * (y - 5)) / 2) + 50 * Math.Exp(-((x - 15) * (x - 15) + (y - 15) * (y - 15)) / 2);
					sb.AppendFormat("{0} {1} {2}\n", X0 + x, Y0 + y, v);
				}
			}
			return sb.ToString();
		}

		static string Settings(Site hSite, bool bPeaks)
		{
			// The full path of site.gdb is what the site box and the site-centre test use.
			string sSite = hSite.Write("site.gdb", Database(bPeaks));
			// Inclination, declination and total field are set directly, so OK does not depend on
			// the IGRF button.
			hSite.Settings("AETCCLUSTERPARAMS", "SITEGDB", sSite, "SENSRCH", "Sensor", "TRGTGDB", Path.Combine(hSite.Folder, "targets.gdb"),
				"GROUP", "Targets", "IDCHANNEL", "ID", "INCLINATION", "70", "DECLINATION", "-10", "TOTALFIELD", "55000");
			return sSite;
		}

		static void PressOK(Form hForm)
		{
			// A disabled button ignores PerformClick, so without this check a blocked OK would
			// pass unnoticed.
			Assert.True(Site.Get<Button>(hForm, "btnok").Enabled);
			Site.Get<Button>(hForm, "btnok").PerformClick();
		}

		[Fact]
		public void OKWritesATargetAtEachGroupOfPeaks()
		{
			using (Site hSite = new Site())
			{
				Settings(hSite, true);
				// Run returns the text of every message box that showed, so an empty list means OK
				// finished without one.
				Assert.Empty(hSite.Run(typeof(dalnoriaClusterParams), PressOK));

				string sTargets = Path.Combine(hSite.Folder, "targets.gdb");
				// Both peaks sit exactly on grid points, (10, 10) and (30, 30). The positions are
				// sorted before the exact comparison because the test does not fix which peak gets
				// ID 1.
				Assert.Equal(new[] { 1.0, 2 }, Site.Column(sTargets, "Targets", "ID"));
				double[] rX = Site.Column(sTargets, "Targets", "X"), rY = Site.Column(sTargets, "Targets", "Y");
				Assert.Equal(new[] { X0 + 5, X0 + 15 }, rX.OrderBy(r => r));
				Assert.Equal(new[] { Y0 + 5, Y0 + 15 }, rY.OrderBy(r => r));
				// The settings file in the current folder must hold the group after OK.
				Assert.Contains("AETCCLUSTERPARAMS.GROUP=Targets", File.ReadAllText(Path.Combine(hSite.Folder, "geocsaetc_gxnet.ini")));
			}
		}

		[Fact]
		public void CalculateIGRFFillsTheFieldFromDateAltitudeAndPlace()
		{
			using (Site hSite = new Site())
			{
				Settings(hSite, false);
				string[] Field = null;
				hSite.Run(typeof(dalnoriaClusterParams), f =>
				{
					// The place, date and altitude are typed as text; the asserted field values
					// are the boxes' text, rounded to two decimals.
					Site.Get<TextBox>(f, "tbdate").Text = "01/06/2025";
					Site.Get<TextBox>(f, "tbaltitude").Text = "0";
					Site.Get<TextBox>(f, "tblatitude").Text = "45";
					Site.Get<TextBox>(f, "tblongitude").Text = "-75";
					Site.Get<Button>(f, "btnIGRF").PerformClick();
					Field = new[] { "tbtotalfield", "tbinclination", "tbdeclination" }.Select(s => Site.Get<TextBox>(f, s).Text).ToArray();
				});
				Assert.Equal(new[] { "51253.72", "70.16", "0.61" }, Field);
			}
		}

		[Fact]
		public void TheSiteCentreFillsLongitudeAndLatitude()
		{
			using (Site hSite = new Site())
			{
				string sSite = Settings(hSite, false);
				string sLongitude = null, sLatitude = null;
				hSite.Run(typeof(dalnoriaClusterParams), f =>
				{
					Site.Get<TextBox>(f, "tbsitegdb").Text = sSite;
					// tbsitegdb_Leave is private and Leave fires only on a focus change, so the
					// handler is called by reflection.
					typeof(dalnoriaClusterParams).GetMethod("tbsitegdb_Leave", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { f, EventArgs.Empty });
					sLongitude = Site.Get<TextBox>(f, "tblongitude").Text;
					sLatitude = Site.Get<TextBox>(f, "tblatitude").Text;
				});
				// The centre is about 9.75 m from the corner. Easting near 500000 lies on zone
				// 17's central meridian, -183 + 6 * 17 = -81 degrees, and a northing near 4800010
				// m gives 43.35 degrees.
				Assert.Equal("-81.00", sLongitude);
				Assert.Equal("43.35", sLatitude);
			}
		}

		// Started in another folder than the databases': the site and target boxes show file names only.
		[Fact]
		public void TheBoxesThatShowFileNamesKeepTheirDatabasesFolder()
		{
			using (Site hSite = new Site())
			{
				// The current folder moves to a subfolder before Settings runs, so the settings
				// file lands there while the databases stay one folder up.
				Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(hSite.Folder, "work")).FullName;
				Settings(hSite, false);
				// An existing target database with a line Old must survive the dialog's run.
				string sTargets = hSite.Write("targets.gdb", "CHANNEL X 1\nCHANNEL Y 1\nLINE Old 1 TARGETS\n1 2\n");
				string sSiteBox = null;
				Assert.Empty(hSite.Run(typeof(dalnoriaClusterParams), f =>
				{
					typeof(dalnoriaClusterParams).GetMethod("tbsitegdb_Leave", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { f, EventArgs.Empty });
					sSiteBox = Site.Get<TextBox>(f, "tbsitegdb").Text;
				}));
				// The box shows only the file name, yet the asserts above need the dialog to still
				// reach the file in the parent folder.
				Assert.Equal("site.gdb", sSiteBox);
				Assert.Contains("LINE Old 1 TARGETS", File.ReadAllText(sTargets));	// the target database is not made anew
			}
		}

		[Fact]
		public void CancellingTheSiteBrowseWithAnEmptySiteBoxChangesNothing()
		{
			using (Site hSite = new Site())
			{
				string sSiteBox = null;
				Assert.Empty(hSite.Run(typeof(dalnoriaClusterParams), f =>
				{
					// closes the file dialog as soon as it shows
					Timer hCancel = new Timer { Interval = 50 };
					hCancel.Tick += (s, e) =>
					{
						// Every visible form other than the dialog itself and message boxes is
						// closed; message boxes are left to Site's answering timer.
						foreach (Form hOpen in Application.OpenForms.Cast<Form>().ToList())
							if (hOpen != f && hOpen.Visible && hOpen.GetType().Name != "MessageBoxForm")
								hOpen.Close();
					};
					hCancel.Start();
					Site.Get<Button>(f, "btnsitfilebrowse").PerformClick();
					// PerformClick returns only after the browse dialog has closed, so the timer
					// is stopped only then.
					hCancel.Stop();
					sSiteBox = Site.Get<TextBox>(f, "tbsitegdb").Text;
				}));
				// No settings are written in this test, so the box starts empty and must stay so
				// after the cancel.
				Assert.Equal("", sSiteBox);
			}
		}

		[Fact]
		public void ThePolygonOptionTurnsOffAndOnAgain()
		{
			using (Site hSite = new Site())
			{
				Settings(hSite, false);
				bool[] States = null;
				hSite.Run(typeof(dalnoriaClusterParams), f =>
				{
					RadioButton hPolygons = Site.Get<RadioButton>(f, "rbtcreatepolygons");
					// The assert expects the first click to turn the option off and the second to
					// turn it on again.
					hPolygons.PerformClick();
					bool bFirst = hPolygons.Checked;
					hPolygons.PerformClick();
					States = new[] { bFirst, hPolygons.Checked };
				});
				Assert.Equal(new[] { false, true }, States);
			}
		}

		/// <summary>
		/// A footprint of 2 m with peaks is rejected against the dipole stretch. A 5 m footprint
		/// over the flat background of 1 +- 0.05 finds no positive peak.
		/// </summary>
		[Theory]
		[InlineData("2", true, "The footprint must be larger than the dipole stretch")]
		[InlineData("5", false, "No positive peaks.  Please modify your arguments.")]
		public void OKStopsWithoutTargets(string sFootprint, bool bPeaks, string sMessage)
		{
			using (Site hSite = new Site())
			{
				Settings(hSite, bPeaks);
				// Written after Settings, this replaces only the FOOTPRINT key.
				hSite.Settings("AETCCLUSTERPARAMS", "FOOTPRINT", sFootprint);
				Assert.Equal(new[] { sMessage }, hSite.Run(typeof(dalnoriaClusterParams), PressOK));
				// The assert expects FindSymb to give -1 for Targets in the target database after
				// the stopped run.
				Assert.Equal(-1, GeoEngine.Core.GXNet.CDB.Open(Path.Combine(hSite.Folder, "targets.gdb"), "SUPER", "").FindSymb("Targets", 1));
			}
		}
	}
}
