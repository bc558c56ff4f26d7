// Stand-in for the Ixritra desktop's GX.NET core (GeoEngine.Core.GXNet): settings, strings, lists, vectors and statistics.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace GeoEngine.Core.GXNet
{
	public class CGXNETCore : IDisposable
	{
		public CGXNETCore(IntPtr p) { }
		public void Dispose() { }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class CGXAttribute : Attribute
	{
		public CGXAttribute(string sDescription) { }
	}

	public enum DB_SYMB_TYPE { CHAN = 2 }
	public enum LST_SORT_TYPE { ASCENDING = 0 }
	public enum LST_SORT_FLAGS { NOCASE = 0 }

	// Settings live in SETTINGS_FILE in the current folder, a line "GROUP.NAME=value" each.
	public static class CSYS
	{
		public const double rDUMMY = -1.0E32;
		public const int iDUMMY = int.MinValue;
		public const string SETTINGS_FILE = "geocsaetc_gxnet.ini";

		public static int iInteractive() { return 1; }

		static Dictionary<string, string> ReadSettings()
		{
			Dictionary<string, string> Settings = new Dictionary<string, string>();
			if (File.Exists(SETTINGS_FILE))
				foreach (string sLine in File.ReadAllLines(SETTINGS_FILE))
				{
					int i = sLine.IndexOf('=');
					if (i > 0)
						Settings[sLine.Substring(0, i).Trim()] = sLine.Substring(i + 1);
				}
			return Settings;
		}

		public static void GtString(string sGroup, string sName, ref string sValue)
		{
			string s;
			sValue = ReadSettings().TryGetValue(sGroup + "." + sName, out s) ? s : "";
		}

		public static void SetString(string sGroup, string sName, string sValue)
		{
			Dictionary<string, string> Settings = ReadSettings();
			Settings[sGroup + "." + sName] = sValue;
			File.WriteAllLines(SETTINGS_FILE, Settings.Select(kv => kv.Key + "=" + kv.Value).ToArray());
		}

		public static int iGetInt(string sGroup, string sName)
		{
			string s = "";
			GtString(sGroup, sName, ref s);
			return CSTR.iScanI(s);
		}

		public static void SetInt(string sGroup, string sName, int iValue)
		{
			SetString(sGroup, sName, iValue.ToString(CultureInfo.InvariantCulture));
		}

		public static double rGetReal(string sGroup, string sName)
		{
			string s = "";
			GtString(sGroup, sName, ref s);
			return CSTR.rScanR(s);
		}

		public static void SetReal(string sGroup, string sName, double rValue)
		{
			SetString(sGroup, sName, CSTR.sFormat(rValue));
		}

		public static int iFileExist(string sFile) { return File.Exists(sFile) ? 1 : 0; }

		public static void IAbsoluteFileName(string sFile, ref string sAbsolute) { sAbsolute = Path.GetFullPath(sFile); }

		public static void IGetPath(int iType, ref string sPath) { IGetDirectory(iType, ref sPath); }

		public static void IGetDirectory(int iType, ref string sPath)
		{
			sPath = Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar;
		}

		public static void Abort(string sMessage) { throw new Exception(sMessage); }

		public static void Exit() { throw new Exception(""); }

		// There is no help viewer: the request is printed.
		public static void DisplayHelp(string sFile, string sTopic)
		{
			Console.WriteLine("Help: " + sFile + ", topic " + sTopic);
		}

		static string s_sError = "";

		public static void Error(string sFile, string sModule, int iNumber)
		{
			s_sError = sModule + " error " + iNumber + " (" + sFile + ") %1 %2";
		}

		public static void ErrorTag(string sTag, string sValue)
		{
			s_sError = s_sError.Replace(sTag, sValue);
			if (!s_sError.Contains("%"))	// printed once, when its last tag is filled
				Console.Error.WriteLine(s_sError);
		}

		public static int iClearErrAP()
		{
			s_sError = "";
			return 0;
		}

		public static double rDate() { return CSTR.rDecimalYear(DateTime.Today); }
	}

	public static class CSTR
	{
		internal static string sFormat(double r)
		{
			return r == CSYS.rDUMMY ? "*" : r.ToString("R", CultureInfo.InvariantCulture);
		}

		internal static double rDecimalYear(DateTime Date)
		{
			return Date.Year + (Date.DayOfYear - 1) / (double)(DateTime.IsLeapYear(Date.Year) ? 366 : 365);
		}

		public static int iScanI(string s)
		{
			int i;
			return int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : CSYS.iDUMMY;
		}

		public static double rScanR(string s)
		{
			double r;
			return double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out r) ? r : CSYS.rDUMMY;
		}

		// Format 2 is DD/MM/YYYY; the value is the decimal year.
		public static double rScanDate(string s, int iFormat)
		{
			DateTime Date;
			if (!DateTime.TryParseExact(s.Trim(), new[] { "d/M/yyyy", "dd/MM/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out Date))
				return CSYS.rDUMMY;
			return rDecimalYear(Date);
		}

		public static void IFormatI(int i, ref string s, int iWidth)
		{
			s = i == CSYS.iDUMMY ? "*" : i.ToString(CultureInfo.InvariantCulture);
		}

		public static void IFormatReal(double r, ref string s, int iType, int iWidth, int iDecimals)
		{
			s = r == CSYS.rDUMMY ? "*" : r.ToString("F" + iDecimals, CultureInfo.InvariantCulture);
		}

		public static void IFormatR2(double r, ref string s, int iWidth, int iDecimals)
		{
			IFormatReal(r, ref s, 0, iWidth, iDecimals);
		}

		public static void IFormatDate(double r, ref string s, int iWidth, int iFormat)
		{
			int iYear = (int)Math.Floor(r);
			int iDays = DateTime.IsLeapYear(iYear) ? 366 : 365;
			s = new DateTime(iYear, 1, 1).AddDays(Math.Round((r - iYear) * iDays)).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
		}
	}

	public static class CMATH
	{
		public static double rLog10(double r) { return Math.Log10(r); }
	}

	public class CLST : IDisposable
	{
		internal List<string> m_Items = new List<string>();

		public static CLST Create(int iWidth) { return new CLST(); }
		public int iSize() { return m_Items.Count; }
		public void GtItem(int iColumn, int i, ref string sItem) { sItem = m_Items[i]; }

		// Sorted by name, ascending, without regard to case.
		public void Sort(int iColumn, int iOrder)
		{
			m_Items.Sort(StringComparer.OrdinalIgnoreCase);
		}

		public void Dispose() { }
	}

	// A vector of reals, or of strings when created with a negative type (-64: strings of up to 64 characters).
	public class CVV : IDisposable
	{
		internal double[] m_rData = new double[0];
		internal string[] m_sData;

		public static CVV Create(int iType, int iSize)
		{
			CVV hVV = new CVV();
			if (iType < 0)
				hVV.m_sData = new string[iSize];
			else
				hVV.m_rData = Enumerable.Repeat(CSYS.rDUMMY, iSize).ToArray();
			return hVV;
		}

		public int iLength() { return m_sData != null ? m_sData.Length : m_rData.Length; }

		public void SetLen(int iLength)
		{
			double[] rData = Enumerable.Repeat(CSYS.rDUMMY, iLength).ToArray();
			Array.Copy(m_rData, rData, Math.Min(iLength, m_rData.Length));
			m_rData = rData;
		}

		public double rGetReal(int i) { return m_rData[i]; }
		public void SetReal(int i, double r) { m_rData[i] = r; }
		public void SetString(int i, string s) { m_sData[i] = s; }
		public void IGetString(int i, ref string s) { s = m_sData[i]; }

		public int iCountDummies(int iStart, int iCount)
		{
			int iEnd = iCount < 0 ? m_rData.Length : Math.Min(m_rData.Length, iStart + iCount);
			int iDummies = 0;
			for (int i = iStart; i < iEnd; i++)
				if (m_rData[i] == CSYS.rDUMMY)
					iDummies++;
			return iDummies;
		}

		public void Dispose() { }
	}

	// The values of an array channel: iLen() rows of m_iWidth columns.
	public class CVA : IDisposable
	{
		internal double[] m_rData = new double[0];
		internal int m_iWidth = 1;

		public static CVA Create(int iType, int iRows, int iColumns)
		{
			return new CVA { m_iWidth = iColumns, m_rData = Enumerable.Repeat(CSYS.rDUMMY, iRows * iColumns).ToArray() };
		}

		public int iLen() { return m_rData.Length / m_iWidth; }

		public void SetLn(int iRows)
		{
			double[] rData = Enumerable.Repeat(CSYS.rDUMMY, iRows * m_iWidth).ToArray();
			Array.Copy(m_rData, rData, Math.Min(rData.Length, m_rData.Length));
			m_rData = rData;
		}

		public double rGetReal(int iRow, int iColumn) { return m_rData[iRow * m_iWidth + iColumn]; }
		public void SetReal(int iRow, int iColumn, double r) { m_rData[iRow * m_iWidth + iColumn] = r; }
		public void Dispose() { }
	}

	// Statistics of the values given to it, dummies left out.
	public class CST : IDisposable
	{
		readonly List<double> m_Values = new List<double>();

		public static CST Create() { return new CST(); }
		public void Reset() { m_Values.Clear(); }

		public void DataVV(CVV hVV)
		{
			m_Values.AddRange(hVV.m_rData.Where(r => r != CSYS.rDUMMY));
		}

		// The values are kept whole, so the percentiles need no histogram.
		public void Histogram2(int iBins, double rMin, double rMax) { }

		// 0 items, 3 minimum, 4 maximum.
		public double rGetInfo(int iInfo)
		{
			if (iInfo == 0)
				return m_Values.Count;
			if (m_Values.Count == 0)
				return CSYS.rDUMMY;
			if (iInfo == 3)
				return m_Values.Min();
			if (iInfo == 4)
				return m_Values.Max();
			CSYS.Abort("Statistic " + iInfo + " is not kept");
			return CSYS.rDUMMY;
		}

		// The value at that percentile, linearly between the two nearest values.
		public double rEquivalentValue(double rPercent)
		{
			if (m_Values.Count == 0 || rPercent == CSYS.rDUMMY)
				return CSYS.rDUMMY;
			List<double> Sorted = m_Values.OrderBy(r => r).ToList();
			double rIndex = Math.Max(0, Math.Min(100, rPercent)) / 100 * (Sorted.Count - 1);
			int i = (int)Math.Floor(rIndex);
			if (i + 1 >= Sorted.Count)
				return Sorted[i];
			return Sorted[i] + (rIndex - i) * (Sorted[i + 1] - Sorted[i]);
		}

		public void Dispose() { }
	}
}
