// Stand-in for the Ixritra processing library's clustering (Ixritra.PS.GXNet.CCSLIB): bins a site and clusters the flagged peaks of a bin into targets; the dipole, slice and polygon arguments are not used.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GeoEngine.Core.GXNet;

namespace Ixritra.PS.GXNet
{
	public static class CCSLIB
	{
		public static int iGenerateLineName_DU(ref string sName, double rWindow, double rMargin, int iX, int iY)
		{
			sName = string.Format(CultureInfo.InvariantCulture, "Bin{0}_{1}_W{2}_M{3}", iX, iY, rWindow, rMargin);
			return 0;
		}

		// Copies the points of the selected lines, with the channels listed, into one unselected line a bin:
		// bin (iX, iY) holds the points within rMargin of the square rWindow wide from the site's lower left corner.
		public static int iBinSite_DU(string sSite, ref double rWindow, double rMargin, CVV hChanVV)
		{
			CDB hDB = CDB.Open(sSite, "SUPER", "");
			int iX = hDB.GetXYZChanSymb(0), iY = hDB.GetXYZChanSymb(1);
			if (iX == -1 || iY == -1)
				CSYS.Abort("The site database has no X and Y channels.");
			List<int> Chans = new List<int>();
			for (int i = 0; i < hChanVV.iLength(); i++)
			{
				string sChan = "";
				hChanVV.IGetString(i, ref sChan);
				if (hDB.FindSymb(sChan, (int)DB_SYMB_TYPE.CHAN) != -1)
					Chans.Add(hDB.FindSymb(sChan, (int)DB_SYMB_TYPE.CHAN));
			}

			// every point of the selected lines: X, Y and the values of each channel
			List<double[]> X = new List<double[]>(), Y = new List<double[]>();
			List<CVA[]> Values = new List<CVA[]>();
			for (int iLine = hDB.FirstSelLine(); iLine != -1; iLine = hDB.NextSelLine(iLine))
			{
				CVV hVV = CVV.Create(1, 0);
				hDB.GetChanVV(iLine, iX, hVV);
				X.Add(hVV.m_rData);
				hDB.GetChanVV(iLine, iY, hVV);
				Y.Add(hVV.m_rData);
				Values.Add(Chans.Select(c => { CVA hVA = CVA.Create(1, 0, 1); hDB.GetChanVA(iLine, c, hVA); return hVA; }).ToArray());
			}
			IEnumerable<double> AllX = X.SelectMany(r => r).Where(r => r != CSYS.rDUMMY), AllY = Y.SelectMany(r => r).Where(r => r != CSYS.rDUMMY);
			if (!AllX.Any())
				CSYS.Abort("The selected lines of the site database hold no points.");
			double rX0 = AllX.Min(), rY0 = AllY.Min();
			if (rWindow == CSYS.rDUMMY)
				rWindow = Math.Max(AllX.Max() - rX0, AllY.Max() - rY0) + 1;
			int nX = Math.Max(1, (int)Math.Ceiling((AllX.Max() - rX0) / rWindow)), nY = Math.Max(1, (int)Math.Ceiling((AllY.Max() - rY0) / rWindow));

			for (int iBinX = 0; iBinX < nX; iBinX++)
				for (int iBinY = 0; iBinY < nY; iBinY++)
				{
					double rXMin = rX0 + iBinX * rWindow - rMargin, rXMax = rX0 + (iBinX + 1) * rWindow + rMargin;
					double rYMin = rY0 + iBinY * rWindow - rMargin, rYMax = rY0 + (iBinY + 1) * rWindow + rMargin;
					List<Tuple<int, int>> Points = new List<Tuple<int, int>>();
					for (int iLine = 0; iLine < X.Count; iLine++)
						for (int i = 0; i < X[iLine].Length; i++)
							if (X[iLine][i] >= rXMin && X[iLine][i] <= rXMax && Y[iLine][i] >= rYMin && Y[iLine][i] <= rYMax)
								Points.Add(Tuple.Create(iLine, i));
					if (Points.Count == 0)
						continue;

					string sName = "";
					iGenerateLineName_DU(ref sName, rWindow, rMargin, iBinX, iBinY);
					if (hDB.FindSymb(sName, 1) != -1)
						hDB.DeleteSymb(hDB.FindSymb(sName, 1));
					int iBin = hDB.CreateSymb(sName, 1, 0, 0);
					hDB.Select(sName, 1);
					for (int c = 0; c < Chans.Count; c++)
					{
						int iWidth = hDB.iGetChanArraySize(Chans[c]);
						CVA hOut = CVA.Create(1, Points.Count, iWidth);
						for (int p = 0; p < Points.Count; p++)
							for (int j = 0; j < iWidth; j++)
								hOut.SetReal(p, j, Values[Points[p].Item1][c].rGetReal(Points[p].Item2, j));
						hDB.PutChanVA(iBin, Chans[c], hOut);
					}
				}
			hDB.Dispose();
			return 0;
		}

		// Groups the points of the line whose flag is 1, two joining one cluster when within rSearchRadius of each other,
		// and writes one target a cluster of iMinPoints to iMaxPoints points into the group: X and Y of its highest sensor value and the next ID.
		public static int iCluster_DU(CDB hDB, int iLine, int iSensor, int iFlag, CDB hTDB, int iGroup, int iIDChan,
			double rSensubk, double rSensumin, double rSensumax, double rAmpThreshold, double rSearchRadius, double rDipoleStretch,
			double rFootprint, double rOverlap, double rRatio, double rAngle, double rDip,
			int iMinPoints, int iMaxPoints, int nSlices, int iCreatePly)
		{
			double[] rX = Channel(hDB, iLine, hDB.GetXYZChanSymb(0)), rY = Channel(hDB, iLine, hDB.GetXYZChanSymb(1));
			double[] rSensor = Channel(hDB, iLine, iSensor), rFlag = Channel(hDB, iLine, iFlag);
			List<int> Peaks = Enumerable.Range(0, rFlag.Length).Where(i => rFlag[i] == 1 && rX[i] != CSYS.rDUMMY && rY[i] != CSYS.rDUMMY).ToList();

			// single-linkage clusters, grown point by point
			int[] iCluster = Enumerable.Repeat(-1, Peaks.Count).ToArray();
			List<List<int>> Clusters = new List<List<int>>();
			for (int iSeed = 0; iSeed < Peaks.Count; iSeed++)
			{
				if (iCluster[iSeed] != -1)
					continue;
				List<int> Members = new List<int> { iSeed };
				iCluster[iSeed] = Clusters.Count;
				for (int m = 0; m < Members.Count; m++)
					for (int k = 0; k < Peaks.Count; k++)
					{
						int a = Peaks[Members[m]], b = Peaks[k];
						if (iCluster[k] == -1 && Math.Pow(rX[a] - rX[b], 2) + Math.Pow(rY[a] - rY[b], 2) <= rSearchRadius * rSearchRadius)
						{
							iCluster[k] = Clusters.Count;
							Members.Add(k);
						}
					}
				Clusters.Add(Members);
			}

			int iTX = hTDB.CreateSymb("X", (int)DB_SYMB_TYPE.CHAN, 0, 5), iTY = hTDB.CreateSymb("Y", (int)DB_SYMB_TYPE.CHAN, 0, 5);
			CVV hX = CVV.Create(1, 0), hY = CVV.Create(1, 0), hID = CVV.Create(1, 0);
			hTDB.GetChanVV(iGroup, iTX, hX);
			hTDB.GetChanVV(iGroup, iTY, hY);
			hTDB.GetChanVV(iGroup, iIDChan, hID);
			double rNextID = hID.m_rData.Where(r => r != CSYS.rDUMMY).DefaultIfEmpty(0).Max() + 1;
			List<double> TX = hX.m_rData.ToList(), TY = hY.m_rData.ToList(), TID = hID.m_rData.ToList();
			foreach (List<int> Members in Clusters)
			{
				if (Members.Count < iMinPoints || Members.Count > iMaxPoints)
					continue;
				int iPeak = Members.Select(m => Peaks[m]).OrderByDescending(i => rSensor[i]).First();
				TX.Add(rX[iPeak]);
				TY.Add(rY[iPeak]);
				TID.Add(rNextID++);
			}
			hX.m_rData = TX.ToArray();
			hY.m_rData = TY.ToArray();
			hID.m_rData = TID.ToArray();
			hTDB.PutChanVV(iGroup, iTX, hX);
			hTDB.PutChanVV(iGroup, iTY, hY);
			hTDB.PutChanVV(iGroup, iIDChan, hID);
			return 0;
		}

		static double[] Channel(CDB hDB, int iLine, int iChan)
		{
			CVV hVV = CVV.Create(1, 0);
			hDB.GetChanVV(iLine, iChan, hVV);
			return hVV.m_rData;
		}
	}
}
