using System;
using System.Collections;
using System.Windows.Forms;

using GeoEngine.Core.GXNet;

namespace Ixritra.GX.CS.dalnoria
{
	/// <summary>
	/// The points of the chosen lines of a survey database as the EM63 library takes them:
	/// one row a point, X, Y and time, then the data columns (each data channel, or every element of one array channel).
	/// </summary>
	public class EMDataTable
	{
		public const int X_COL = 0, Y_COL = 1, TIME_COL = 2, DATA_COL = 3;

		public int[] iLines;		// the lines read
		public int[] iLineLength;	// points in each line
		public int[] iChans;		// the data channels
		public bool bArray;			// one array channel
		public int iColumns;		// data columns
		public int iWidth;			// columns in a row
		public int iPoints;			// rows
		/// <summary>
		/// Row-major: iPoints rows of iWidth values each. The lines' rows follow one another in
		/// iLines order, so a line's first row is the sum of the earlier iLineLength values.
		/// </summary>
		public double[] rData;

		/// <summary>
		/// Reads the selected lines, or every line for bAllLines (the selection is put back afterwards), through hVV and hVA.
		/// </summary>
		public static EMDataTable Read (CDB hDB, bool bAllLines, string sTime, string[] Channels, bool bArray, CVV hVV, CVA hVA)
		{
			EMDataTable hTable = new EMDataTable ();
			int iSelect = -1;
			// The current selection is saved so that every line can be listed, then put back right
			// after the listing.
			if (bAllLines)
			{
				iSelect = hDB.GetSelect ();
				hDB.Select ("*", 0);
			}
			ArrayList Lines = new ArrayList ();
			for (int iLine = hDB.FirstSelLine (); iLine != -1; iLine = hDB.NextSelLine (iLine))
				Lines.Add (iLine);
			if (iSelect != -1)
				hDB.SetSelect (iSelect);
			// The line list is fixed here, so later reads do not depend on the selection.
			hTable.iLines = (int[]) Lines.ToArray (typeof (int));

			int[] iXYT = { hDB.GetXYZChanSymb (0), hDB.GetXYZChanSymb (1), hDB.FindSymb (sTime, (int)DB_SYMB_TYPE.CHAN) };
			if (iXYT[0] == -1 || iXYT[1] == -1 || iXYT[2] == -1)
				CSYS.Abort ("The database must hold the X, Y and time (" + sTime + ") channels.");
			hTable.bArray = bArray;
			hTable.iChans = new int[Channels.Length];
			for (int i = 0; i < Channels.Length; i ++)
				if ((hTable.iChans[i] = hDB.FindSymb (Channels[i], (int)DB_SYMB_TYPE.CHAN)) == -1)
					CSYS.Abort ("Could not find channel " + Channels[i]);
			// In array mode only the first channel is read, and its element count gives the number
			// of columns. Any further names only have to exist.
			hTable.iColumns = bArray ? hDB.iGetChanArraySize (hTable.iChans[0]) : Channels.Length;
			hTable.iWidth = DATA_COL + hTable.iColumns;

			// Points in each line: those of its X channel
			hTable.iLineLength = new int[hTable.iLines.Length];
			// The X channel's length sets each line's row count. Shorter channels are padded with
			// rDUMMY below, and longer ones are cut.
			for (int l = 0; l < hTable.iLines.Length; l ++)
			{
				hDB.GetChanVV (hTable.iLines[l], iXYT[0], hVV);
				hTable.iLineLength[l] = hVV.iLength ();
				hTable.iPoints += hVV.iLength ();
			}
			// Example: two lines of 100 and 50 points with two data channels give a width of 5 and
			// 750 values.
			hTable.rData = new double[hTable.iPoints * hTable.iWidth];

			int iRow = 0;
			for (int l = 0; l < hTable.iLines.Length; l ++)
			{
				int iLength = hTable.iLineLength[l];
				// In array mode this loop covers only X, Y and time. The array elements fill the
				// columns from DATA_COL further down.
				for (int c = 0; c < DATA_COL + (bArray ? 0 : Channels.Length); c ++)
				{
					hDB.GetChanVV (hTable.iLines[l], c < DATA_COL ? iXYT[c] : hTable.iChans[c - DATA_COL], hVV);
					for (int p = 0; p < iLength; p ++)
						hTable.rData[(iRow + p) * hTable.iWidth + c] = p < hVV.iLength () ? hVV.rGetReal (p) : CSYS.rDUMMY;
				}
				if (bArray)
				{
					hDB.GetChanVA (hTable.iLines[l], hTable.iChans[0], hVA);
					for (int p = 0; p < iLength; p ++)
						for (int c = 0; c < hTable.iColumns; c ++)
							hTable.rData[(iRow + p) * hTable.iWidth + DATA_COL + c] = p < hVA.iLen () ? hVA.rGetReal (p, c) : CSYS.rDUMMY;
				}
				iRow += iLength;
			}
			return hTable;
		}

		/// <summary>
		/// The data columns' indexes in a row.
		/// </summary>
		public int[] iColumnList ()
		{
			// Example: three data columns give {3, 4, 5}.
			int[] iList = new int[iColumns];
			for (int c = 0; c < iColumns; c ++)
				iList[c] = DATA_COL + c;
			return iList;
		}

		/// <summary>
		/// Writes the data columns into iOutChans (as many as were read, or one array channel), line by line, stepping the progress bar.
		/// </summary>
		public void WriteColumns (CDB hDB, int[] iOutChans, CVV hVV, CVA hVA, ProgressBar pbProgressBar)
		{
			// iOutChans needs one channel for each data column, or just one channel in array mode.
			int iRow = 0;
			for (int l = 0; l < iLines.Length; l ++)
			{
				int iLength = iLineLength[l];
				if (bArray)
				{
					hVA.SetLn (iLength);
					for (int p = 0; p < iLength; p ++)
						for (int c = 0; c < iColumns; c ++)
							hVA.SetReal (p, c, rData[(iRow + p) * iWidth + DATA_COL + c]);
					hDB.PutChanVA (iLines[l], iOutChans[0], hVA);
				}
				else
				{
					hVV.SetLen (iLength);
					for (int c = 0; c < iColumns; c ++)
					{
						for (int p = 0; p < iLength; p ++)
							hVV.SetReal (p, rData[(iRow + p) * iWidth + DATA_COL + c]);
						hDB.PutChanVV (iLines[l], iOutChans[c], hVV);
					}
				}
				iRow += iLength;
				// One progress step per line, so iLines.Length steps in all.
				pbProgressBar.PerformStep ();
			}
		}

		/// <summary>
		/// Writes one value a point into channel iChan, line by line.
		/// </summary>
		public void WriteVector (CDB hDB, int iChan, double[] rVector, CVV hVV)
		{
			// rVector holds one value per row, in table order, and must be at least iPoints long.
			int iRow = 0;
			for (int l = 0; l < iLines.Length; l ++)
			{
				hVV.SetLen (iLineLength[l]);
				for (int p = 0; p < iLineLength[l]; p ++)
					hVV.SetReal (p, rVector[iRow + p]);
				hDB.PutChanVV (iLines[l], iChan, hVV);
				iRow += iLineLength[l];
			}
		}
	}
}
