/*
 * Reads the X, Y, time and data columns of the chosen lines into one EMDataTable and passes its
 * flat row buffer to the leveling routine that the method box names. It then writes the data
 * columns back over the channels they came from. The site database is held from GetSiteDB until
 * ReleaseSiteDB, which is called before the failure abort and again at the end.
 */
using System;
using System.Globalization;

using GeoEngine.Core.GXNet;

namespace Ixritra.GX.CS.dalnoria
{
	public partial class aetclevelingemdata
	{
		/// <summary>
		/// Level the chosen channels of the chosen lines with the chosen method, writing the leveled values back into them.
		/// </summary>
		private unsafe void Execute ()
		{
			// The data channels as the list-box selection shows them: each selected channel, or the one array channel
			string[] Channels = tbDataChannels.Text.Split (new string[] { "; " }, StringSplitOptions.RemoveEmptyEntries);

			GetSiteDB (sDatabase);
			hVVBefore = CVV.Create (1, 0);
			hVABefore = CVA.Create (1, 0, 1);
			// "All lines" reads every line and then restores the user's line selection. Any other
			// choice reads only the lines already selected.
			EMDataTable hTable = EMDataTable.Read (hSDB, cmbLinesToProcess.Text.Equals("All lines"), cmbTime.Text, Channels, bVAChannelSelected, hVVBefore, hVABefore);

			double rSmallDistWindow = Double.Parse (tbSmallWindowSize.Text, CultureInfo.CurrentCulture);
			double rLargeDistWindow = Double.Parse (tbLargeWindowSize.Text, CultureInfo.CurrentCulture);
			double rSmallTimeWindow = Double.Parse (tbSmallTimeWindowSize.Text, CultureInfo.CurrentCulture);
			double rLargeTimeWindow = Double.Parse (tbTimeWindowSize.Text, CultureInfo.CurrentCulture);
			int[] iColumnList = hTable.iColumnList ();
			short iResult;
			// Pinning rData lets the routine work on the table's own buffer, which WriteColumns
			// reads afterwards. For example, with two channels each row is 5 wide and the column
			// list is {3, 4}.
			fixed (double* pData = hTable.rData)
			fixed (int* pColumns = iColumnList)
			{
				// Any method text other than "Mode" or "Minimum" falls through to MeanLevel. Only
				// Mode takes a triangle size, truncated to int, and a bin size.
				if (cmbLevelingMethod.Text.Equals("Mode"))
					iResult = LevelingEMData.ModeLevel (pData, hTable.iPoints, hTable.iWidth, EMDataTable.X_COL, EMDataTable.Y_COL, EMDataTable.TIME_COL,
						pColumns, hTable.iColumns, rSmallDistWindow, rLargeDistWindow, rSmallTimeWindow, rLargeTimeWindow,
						(int) Double.Parse (tbTriangleSize.Text, CultureInfo.CurrentCulture), Double.Parse (tbBinSize.Text, CultureInfo.CurrentCulture));
				else if (cmbLevelingMethod.Text.Equals("Minimum"))
					iResult = LevelingEMData.MinLevel (pData, hTable.iPoints, hTable.iWidth, EMDataTable.X_COL, EMDataTable.Y_COL, EMDataTable.TIME_COL,
						pColumns, hTable.iColumns, rSmallDistWindow, rLargeDistWindow, rSmallTimeWindow, rLargeTimeWindow);
				else
					iResult = LevelingEMData.MeanLevel (pData, hTable.iPoints, hTable.iWidth, EMDataTable.X_COL, EMDataTable.Y_COL, EMDataTable.TIME_COL,
						pColumns, hTable.iColumns, rSmallDistWindow, rLargeDistWindow, rSmallTimeWindow, rLargeTimeWindow);
			}
			// A nonzero result aborts before anything is written.
			if (iResult != 0)
			{
				ReleaseSiteDB (sDatabase);
				CSYS.Abort ("Leveling the data failed (" + cmbLevelingMethod.Text + " returned " + iResult + ").");
			}

			// Write the leveled values back into the same channels, line by line
			hVV = CVV.Create (1, 0);
			hVA = CVA.Create (1, 0, hTable.iColumns);
			pbProgressBar.Value = 0;
			// WriteColumns steps the bar once per line. The floor of 1 keeps the maximum valid
			// when no line was read.
			pbProgressBar.Maximum = Math.Max (1, hTable.iLines.Length);
			// iChans are the input channels, so their original values are overwritten.
			hTable.WriteColumns (hSDB, hTable.iChans, hVV, hVA, pbProgressBar);
			ReleaseSiteDB (sDatabase);
		}
	}
}
