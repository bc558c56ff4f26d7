/*
 * Imports one native function, Chi2Fit, from a DLL so managed code can hand raw numeric buffers
 * and window sizes to unmanaged code.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using Microsoft.Win32;

namespace Ixritra.GX.CS.dalnoria
{
    public class SoilMetalDiscrimination
    {
        /// <summary>
        /// Pointer parameters need an unsafe context, so callers must pin their buffers, for
        /// example with fixed, for the whole call.
        /// </summary>
        [DllImport("EM63_Library_GPA.dll", EntryPoint = "Chi2Fit")]
        public static extern unsafe Int16 Chi2Fit(
            double* dataVector,
            Int32 numPoints,
            Int32 dataWidth,
            Int32 xCol,
            Int32 yCol,
            Int32 timeCol,
            double* chi2Vector,
            Int32* columnList,
            double* soilVector,
            Int32 numColumns,
            double smallDistWindow,
            double largeDistWindow,
            double smallTimeWindow,
            double largeTimeWindow);
    }
}
