// Stand-in for the Ixritra desktop (Ixritra.Desktop.GXNet): databases open in it, expressions on channels (by DynamicExpresso), and the plug-ins' base form.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DynamicExpresso;
using GeoEngine.Core.GXNet;

namespace Ixritra.Desktop.GXNet
{
	// There is no desktop here: a database is loaded only when Load is called in the same run.
	// A loaded database that is locked stays locked until UnLock: a second Lock fails.
	public class CEDB : IDisposable
	{
		static readonly List<CEDB> s_Loaded = new List<CEDB>();
		string m_sPath = "";
		bool m_bLocked;

		public int Handle { get; private set; }

		static CEDB Find(string sPath)
		{
			return sPath.Length == 0 ? null : s_Loaded.FirstOrDefault(h => h.m_sPath == Path.GetFullPath(sPath));
		}

		public static int iLoaded(string sPath) { return Find(sPath) != null ? 1 : 0; }
		public static int iHaveCurrent() { return s_Loaded.Count > 0 ? 1 : 0; }

		public static CEDB Current()
		{
			if (s_Loaded.Count == 0)
				CSYS.Abort("No database is loaded.");
			return s_Loaded[s_Loaded.Count - 1];
		}

		public static CEDB CurrentIfExists() { return s_Loaded.Count > 0 ? s_Loaded[s_Loaded.Count - 1] : new CEDB(); }

		public static CEDB Load(string sPath)
		{
			CEDB hEDB = Find(sPath);
			if (hEDB == null)
			{
				if (!File.Exists(sPath))
					CSYS.Abort("Could not load database " + sPath);
				hEDB = new CEDB { m_sPath = Path.GetFullPath(sPath), Handle = 1 };
				s_Loaded.Add(hEDB);
			}
			return hEDB;
		}

		public static void UnLoad(string sPath) { s_Loaded.Remove(Find(sPath)); }

		public CDB Lock()
		{
			if (m_bLocked)
				CSYS.Abort("The database " + m_sPath + " is locked.");
			m_bLocked = true;
			return CDB.Open(m_sPath, "SUPER", "");
		}

		public void UnLock() { m_bLocked = false; }
		public void IGetName(ref string sName) { sName = m_sPath; }
		public void SetCurLine(string sLine) { }	// there is no desktop view to move to the line
		public void Dispose() { }
	}

	// An expression "Out=expression;" on the channels of a database, in C# syntax.
	public class CEXP : IDisposable
	{
		internal string m_sOutput;
		internal Lambda m_hLambda;
		internal int[] m_iInputs;

		public static CEXP Create(CDB hDB, string sText, int iLength)
		{
			string[] Parts = sText.Trim().TrimEnd(';').Split(new[] { '=' }, 2);
			if (Parts.Length != 2 || hDB.FindSymb(Parts[0].Trim(), (int)DB_SYMB_TYPE.CHAN) == -1)
				CSYS.Abort("The expression must assign a channel of the database: " + sText);
			Interpreter hInterpreter = new Interpreter();
			string[] Names = hInterpreter.DetectIdentifiers(Parts[1]).UnknownIdentifiers.ToArray();
			CEXP hExp = new CEXP { m_sOutput = Parts[0].Trim(), m_iInputs = new int[Names.Length] };
			for (int i = 0; i < Names.Length; i++)
			{
				hExp.m_iInputs[i] = hDB.FindSymb(Names[i], (int)DB_SYMB_TYPE.CHAN);
				if (hExp.m_iInputs[i] == -1)
					CSYS.Abort("There is no channel " + Names[i] + " in the database.");
			}
			hExp.m_hLambda = hInterpreter.Parse(Parts[1], Names.Select(s => new Parameter(s, typeof(double))).ToArray());
			return hExp;
		}

		public void Dispose() { }
	}

	public static class CDU
	{
		// Applies the expression to every point of the line; a dummy in gives a dummy out.
		public static void Math(CDB hDB, int iLine, CEXP hExp)
		{
			CVV[] Inputs = hExp.m_iInputs.Select(i => { CVV hVV = CVV.Create(1, 0); hDB.GetChanVV(iLine, i, hVV); return hVV; }).ToArray();
			int iRows = Inputs.Length > 0 ? Inputs.Max(h => h.iLength()) : 0;
			CVV hOut = CVV.Create(1, iRows);
			object[] Values = new object[Inputs.Length];
			for (int iRow = 0; iRow < iRows; iRow++)
			{
				bool bDummy = false;
				for (int i = 0; i < Inputs.Length; i++)
				{
					Values[i] = iRow < Inputs[i].iLength() ? Inputs[i].rGetReal(iRow) : CSYS.rDUMMY;
					bDummy |= (double)Values[i] == CSYS.rDUMMY;
				}
				if (!bDummy)
					hOut.SetReal(iRow, Convert.ToDouble(hExp.m_hLambda.Invoke(Values)));
			}
			hDB.PutChanVV(iLine, hDB.FindSymb(hExp.m_sOutput, (int)DB_SYMB_TYPE.CHAN), hOut);
		}
	}

	public static class CVVU
	{
		// Values below rMin or above rMax become dummies; a dummy bound is open.
		public static void Clip(CVV hVV, double rMin, double rMax, int iMode)
		{
			for (int i = 0; i < hVV.iLength(); i++)
			{
				double r = hVV.rGetReal(i);
				if ((rMin != CSYS.rDUMMY && r < rMin) || (rMax != CSYS.rDUMMY && r > rMax))
					hVV.SetReal(i, CSYS.rDUMMY);
			}
		}
	}
}

namespace Ixritra.DotNetTools.GXNETWindowsForm
{
	public class GXNETWindowsForm : System.Windows.Forms.Form { }
}

// Namespaces that the soil-metal dialog names in using lines and takes nothing from.
namespace Ixritra.GX.DotNetView { internal static class Namespace { } }
namespace Ixritra.GX.DotNetGXRenderer { internal static class Namespace { } }
