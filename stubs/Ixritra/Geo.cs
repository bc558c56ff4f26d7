// Stand-in for the Ixritra desktop's projections (CIPJ, CPJ, by ProjNET) and geomagnetic field (CIGRF: the IGRF's dipole terms only).
using System;
using System.Text.RegularExpressions;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace GeoEngine.Core.GXNet
{
	// A projection: "UTM<zone><N|S>" on WGS 84, as the X channel of a database names it.
	public class CIPJ : IDisposable
	{
		internal string m_sProjection = "";

		public static CIPJ Create() { return new CIPJ(); }
		public bool bIsValid() { return Regex.IsMatch(m_sProjection, "^UTM([1-9]|[1-5][0-9]|60)[NS]$"); }
		public void Dispose() { }
	}

	// Converts projected X and Y into longitude and latitude in degrees on WGS 84.
	public class CPJ : IDisposable
	{
		ICoordinateTransformation m_hTransform;

		public static CPJ CreateIPJ(CIPJ hFrom, CIPJ hTo)
		{
			if (!hFrom.bIsValid() || hTo != null)
				CSYS.Abort("Only a UTM projection to longitude and latitude is supported.");
			string s = hFrom.m_sProjection;
			ProjectedCoordinateSystem hUTM = ProjectedCoordinateSystem.WGS84_UTM(int.Parse(s.Substring(3, s.Length - 4)), s.EndsWith("N"));
			return new CPJ { m_hTransform = new CoordinateTransformationFactory().CreateFromCoordinateSystems(hUTM, GeographicCoordinateSystem.WGS84) };
		}

		public void ConvertXY(ref double rX, ref double rY)
		{
			double[] rLonLat = m_hTransform.MathTransform.Transform(new[] { rX, rY });
			rX = rLonLat[0];
			rY = rLonLat[1];
		}

		public void Dispose() { }
	}

	// The field of the IGRF's dipole (degree-one) terms only, in nT, at epochs 2020 and 2025 with the 2025-2030 secular variation.
	public class CIGRF : IDisposable
	{
		static readonly double[] G10 = { -29404.8, -29350.0 }, G11 = { -1450.9, -1410.3 }, H11 = { 4652.5, 4545.5 };
		static readonly double[] SV = { 12.6, 10.0, -21.5 };	// nT a year after 2025
		double m_rG10, m_rG11, m_rH11;

		public static CIGRF Create(double rDate, int iYear, string sFile)
		{
			double rYear = rDate != CSYS.rDUMMY ? rDate : iYear;
			CIGRF hGrf = new CIGRF();
			if (rYear <= 2025)
			{
				double t = (rYear - 2020) / 5;
				hGrf.m_rG10 = G10[0] + t * (G10[1] - G10[0]);
				hGrf.m_rG11 = G11[0] + t * (G11[1] - G11[0]);
				hGrf.m_rH11 = H11[0] + t * (H11[1] - H11[0]);
			}
			else
			{
				hGrf.m_rG10 = G10[1] + (rYear - 2025) * SV[0];
				hGrf.m_rG11 = G11[1] + (rYear - 2025) * SV[1];
				hGrf.m_rH11 = H11[1] + (rYear - 2025) * SV[2];
			}
			return hGrf;
		}

		// rAltitude in metres, longitude and latitude in degrees; inclination positive down, declination positive east.
		public void Calc(double rAltitude, double rLongitude, double rLatitude, ref double rTotal, ref double rInclination, ref double rDeclination)
		{
			const double rEarth = 6371.2;
			double rRatio = Math.Pow(rEarth / (rEarth + rAltitude / 1000), 3);
			double rTheta = (90 - rLatitude) * Math.PI / 180, rPhi = rLongitude * Math.PI / 180;
			double rHorizontal = m_rG11 * Math.Cos(rPhi) + m_rH11 * Math.Sin(rPhi);
			double rNorth = rRatio * (-m_rG10 * Math.Sin(rTheta) + rHorizontal * Math.Cos(rTheta));
			double rEast = rRatio * (m_rG11 * Math.Sin(rPhi) - m_rH11 * Math.Cos(rPhi));
			double rDown = -2 * rRatio * (m_rG10 * Math.Cos(rTheta) + rHorizontal * Math.Sin(rTheta));
			double rH = Math.Sqrt(rNorth * rNorth + rEast * rEast);
			rTotal = Math.Sqrt(rH * rH + rDown * rDown);
			rInclination = Math.Atan2(rDown, rH) * 180 / Math.PI;
			rDeclination = Math.Atan2(rEast, rNorth) * 180 / Math.PI;
		}

		public void Dispose() { }
	}
}
