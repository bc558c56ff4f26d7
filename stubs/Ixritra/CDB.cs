// Stand-in for the Ixritra survey database (GeoEngine.Core.GXNet.CDB): a plain text file, its format in the README.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace GeoEngine.Core.GXNet
{
	public class CDB : IDisposable
	{
		internal const int LINE_BASE = 1000000;	// line ids start here, channel ids at 0

		internal class Chan
		{
			public string sName;
			public int iWidth = 1;
			public string sIPJ = "";
		}

		internal class Line
		{
			public string sName;
			public bool bSelected = true;
			public string sClass = "";
			public int iRows;
			public Dictionary<Chan, double[]> Data = new Dictionary<Chan, double[]>();
		}

		static int s_iNextHandle = 1;

		internal List<Chan> m_Chans = new List<Chan>();
		internal List<Line> m_Lines = new List<Line>();
		static readonly Dictionary<int, List<string>> s_Selections = new Dictionary<int, List<string>>();	// kept across opens, as a host's are
		string m_sPath;
		bool m_bChanged;

		public int Handle { get; private set; }

		public static CDB Open(string sPath, string sUser, string sPassword)
		{
			if (!File.Exists(sPath))
				CSYS.Abort("Could not open database " + sPath);
			CDB hDB = new CDB();
			hDB.m_sPath = Path.GetFullPath(sPath);
			hDB.Read();
			hDB.Handle = s_iNextHandle++;
			return hDB;
		}

		public static void Create(string sPath, int iLines, int iChans, int iBlobs, int iUsers, int iCache, string sUser, string sPassword)
		{
			CDB hDB = new CDB();
			hDB.m_sPath = Path.GetFullPath(sPath);
			hDB.Write();
		}

		public void Commit()
		{
			Write();
			m_bChanged = false;
		}

		public void Dispose()
		{
			if (Handle != 0 && m_bChanged)
				Write();
			m_bChanged = false;
			Handle = 0;
		}

		#region symbols
		public void SymbLST(CLST hLST, int iType)
		{
			foreach (string sName in iType == 1 ? m_Lines.Select(l => l.sName) : m_Chans.Select(c => c.sName))
				hLST.m_Items.Add(sName);
		}

		public int FindSymb(string sName, int iType)
		{
			if (iType == 1)
			{
				int i = m_Lines.FindIndex(l => string.Equals(l.sName, sName, StringComparison.OrdinalIgnoreCase));
				return i < 0 ? -1 : LINE_BASE + i;
			}
			return m_Chans.FindIndex(c => string.Equals(c.sName, sName, StringComparison.OrdinalIgnoreCase));
		}

		public int iExistSymb(string sName, int iType)
		{
			return FindSymb(sName, iType) == -1 ? 0 : 1;
		}

		public int CreateSymb(string sName, int iType, int iOwner, int iCategory)
		{
			return CreateSymbEx(sName, iType, iOwner, iCategory, 1);
		}

		public int CreateSymbEx(string sName, int iType, int iOwner, int iCategory, int iWidth)
		{
			int iSymb = FindSymb(sName, iType);
			if (iSymb != -1)
				return iSymb;
			m_bChanged = true;
			if (iType == 1)
			{
				m_Lines.Add(new Line { sName = sName });
				return LINE_BASE + m_Lines.Count - 1;
			}
			m_Chans.Add(new Chan { sName = sName, iWidth = Math.Max(1, iWidth) });
			return m_Chans.Count - 1;
		}

		public void DeleteSymb(int iSymb)
		{
			if (iSymb >= LINE_BASE)
				m_Lines.RemoveAt(iSymb - LINE_BASE);
			else
			{
				Chan hChan = GetChan(iSymb);
				m_Chans.Remove(hChan);
				foreach (Line hLine in m_Lines)
					hLine.Data.Remove(hChan);
			}
			m_bChanged = true;
		}

		public void SetGroupClass(int iLine, string sClass)
		{
			GetLine(iLine).sClass = sClass;
			m_bChanged = true;
		}

		// Every channel of the file can hold values on every line: nothing to record.
		public void Associate(int iGroup, int iChan)
		{
			GetLine(iGroup);
			GetChan(iChan);
		}

		public int iGetChanArraySize(int iChan)
		{
			return GetChan(iChan).iWidth;
		}

		public int GetXYZChanSymb(int iAxis)
		{
			return FindSymb(iAxis == 0 ? "X" : iAxis == 1 ? "Y" : "Z", (int)DB_SYMB_TYPE.CHAN);
		}

		public void GetIPJ(int iChan, CIPJ hIPJ)
		{
			hIPJ.m_sProjection = GetChan(iChan).sIPJ;
		}

		public void LockSymb(int iSymb, int iMode, int iWait) { }
		public void UnLockSymb(int iSymb) { }
		public void UnLockAllSymb() { }
		#endregion

		#region lines and selection
		public int FirstSelLine()
		{
			return NextSelLine(LINE_BASE - 1);
		}

		public int NextSelLine(int iLine)
		{
			for (int i = iLine - LINE_BASE + 1; i < m_Lines.Count; i++)
				if (m_Lines[i].bSelected)
					return LINE_BASE + i;
			return -1;
		}

		public int iIsLineValid(int iLine)
		{
			return iLine >= LINE_BASE && iLine - LINE_BASE < m_Lines.Count ? 1 : 0;
		}

		public int GetSelect()
		{
			int iSelect = s_Selections.Count + 1;
			s_Selections[iSelect] = m_Lines.Where(l => l.bSelected).Select(l => l.sName).ToList();
			return iSelect;
		}

		public void SetSelect(int iSelect)
		{
			List<string> Names = s_Selections[iSelect];
			foreach (Line hLine in m_Lines)
				SetSelected(hLine, Names.Contains(hLine.sName));
		}

		// sNames: line names separated by commas, "*" for all; iMode 0 selects them, 1 deselects them.
		public void Select(string sNames, int iMode)
		{
			string[] Names = sNames.Split(',').Select(s => s.Trim()).ToArray();
			foreach (Line hLine in m_Lines)
				if (Names.Contains("*") || Names.Contains(hLine.sName, StringComparer.OrdinalIgnoreCase))
					SetSelected(hLine, iMode == 0);
		}

		void SetSelected(Line hLine, bool bSelected)
		{
			m_bChanged |= hLine.bSelected != bSelected;
			hLine.bSelected = bSelected;
		}
		#endregion

		#region channel data
		public void GetChanVV(int iLine, int iChan, CVV hVV)
		{
			hVV.m_rData = (double[])GetData(GetLine(iLine), GetChan(iChan)).Clone();
		}

		public void PutChanVV(int iLine, int iChan, CVV hVV)
		{
			PutData(GetLine(iLine), GetChan(iChan), hVV.m_rData, hVV.m_rData.Length);
		}

		public void GetChanVA(int iLine, int iChan, CVA hVA)
		{
			Line hLine = GetLine(iLine);
			Chan hChan = GetChan(iChan);
			hVA.m_iWidth = hChan.iWidth;
			hVA.m_rData = (double[])GetData(hLine, hChan).Clone();
		}

		public void PutChanVA(int iLine, int iChan, CVA hVA)
		{
			Chan hChan = GetChan(iChan);
			if (hVA.m_iWidth != hChan.iWidth)
				CSYS.Abort("Channel " + hChan.sName + " is " + hChan.iWidth + " wide, not " + hVA.m_iWidth);
			PutData(GetLine(iLine), hChan, hVA.m_rData, hVA.iLen());
		}

		double[] GetData(Line hLine, Chan hChan)
		{
			double[] rData;
			if (!hLine.Data.TryGetValue(hChan, out rData))
			{
				rData = Enumerable.Repeat(CSYS.rDUMMY, hLine.iRows * hChan.iWidth).ToArray();
				hLine.Data[hChan] = rData;
			}
			return rData;
		}

		// Writes iRows rows; the line grows to the longest channel, the others padded with dummies.
		void PutData(Line hLine, Chan hChan, double[] rValues, int iRows)
		{
			if (iRows > hLine.iRows)
			{
				foreach (Chan hOther in hLine.Data.Keys.ToList())
					hLine.Data[hOther] = Pad(hLine.Data[hOther], iRows * hOther.iWidth);
				hLine.iRows = iRows;
			}
			hLine.Data[hChan] = Pad(rValues, hLine.iRows * hChan.iWidth);
			m_bChanged = true;
		}

		static double[] Pad(double[] rValues, int iLength)
		{
			double[] rData = Enumerable.Repeat(CSYS.rDUMMY, iLength).ToArray();
			Array.Copy(rValues, rData, Math.Min(iLength, rValues.Length));
			return rData;
		}

		internal Line GetLine(int iLine)
		{
			if (1 != iIsLineValid(iLine))
				CSYS.Abort("Invalid line symbol " + iLine);
			return m_Lines[iLine - LINE_BASE];
		}

		internal Chan GetChan(int iChan)
		{
			if (iChan < 0 || iChan >= m_Chans.Count)
				CSYS.Abort("Invalid channel symbol " + iChan);
			return m_Chans[iChan];
		}
		#endregion

		#region file
		void Read()
		{
			Line hLine = null;
			int iWidth = 0;	// values in a row: fixed once the lines begin
			List<double[]> Rows = new List<double[]>();
			int iLineNumber = 0;
			foreach (string sRaw in File.ReadAllLines(m_sPath))
			{
				iLineNumber++;
				string[] Tokens = sRaw.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);	// '#' to the end of a line is a comment
				if (Tokens.Length == 0)
					continue;
				if (Tokens[0] == "CHANNEL" && Tokens.Length >= 3)
				{
					if (m_Lines.Count > 0)
						CSYS.Abort(m_sPath + ":" + iLineNumber + ": channels come before the lines");
					m_Chans.Add(new Chan { sName = Tokens[1], iWidth = int.Parse(Tokens[2], CultureInfo.InvariantCulture), sIPJ = Tokens.Length > 3 ? Tokens[3] : "" });
				}
				else if (Tokens[0] == "LINE" && Tokens.Length >= 3)
				{
					EndLine(hLine, Rows);
					hLine = new Line { sName = Tokens[1], bSelected = Tokens[2] == "1", sClass = Tokens.Length > 3 ? Tokens[3] : "" };
					iWidth = m_Chans.Sum(c => c.iWidth);
					m_Lines.Add(hLine);
				}
				else
				{
					if (hLine == null || Tokens.Length != iWidth)
						CSYS.Abort(m_sPath + ":" + iLineNumber + ": a row of " + iWidth + " values under a LINE was expected");
					Rows.Add(Tokens.Select(s => s == "*" ? CSYS.rDUMMY : double.Parse(s, CultureInfo.InvariantCulture)).ToArray());
				}
			}
			EndLine(hLine, Rows);
		}

		void EndLine(Line hLine, List<double[]> Rows)
		{
			if (hLine == null)
				return;
			hLine.iRows = Rows.Count;
			int iColumn = 0;
			foreach (Chan hChan in m_Chans)
			{
				double[] rData = new double[Rows.Count * hChan.iWidth];
				for (int i = 0; i < Rows.Count; i++)
					Array.Copy(Rows[i], iColumn, rData, i * hChan.iWidth, hChan.iWidth);
				hLine.Data[hChan] = rData;
				iColumn += hChan.iWidth;
			}
			Rows.Clear();
		}

		void Write()
		{
			StringBuilder sb = new StringBuilder();
			foreach (Chan hChan in m_Chans)
				sb.Append("CHANNEL " + hChan.sName + " " + hChan.iWidth + (hChan.sIPJ.Length > 0 ? " " + hChan.sIPJ : "") + "\n");
			foreach (Line hLine in m_Lines)
			{
				sb.Append("LINE " + hLine.sName + " " + (hLine.bSelected ? "1" : "0") + (hLine.sClass.Length > 0 ? " " + hLine.sClass : "") + "\n");
				for (int i = 0; i < hLine.iRows; i++)
				{
					List<string> Values = new List<string>();
					foreach (Chan hChan in m_Chans)
					{
						double[] rData = GetData(hLine, hChan);
						for (int j = 0; j < hChan.iWidth; j++)
							Values.Add(CSTR.sFormat(rData[i * hChan.iWidth + j]));
					}
					sb.Append(string.Join(" ", Values) + "\n");
				}
			}
			File.WriteAllText(m_sPath, sb.ToString());
		}
		#endregion
	}
}
