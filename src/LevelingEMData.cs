/*
 * Declares four static entry points into the native library EM63_Library_GPA.dll and holds no
 * managed state or logic, so every call goes straight to native code. The library is loaded on the
 * first call to any of them. The four share a leading argument shape: a double pointer, two
 * counts, three column indices, and an int pointer with its count. Each returns a short whose
 * meaning is defined only by the native side.
 */
namespace Ixritra.GX.CS.dalnoria
{
    /// <summary>
    /// Callers need an unsafe context, and the memory behind each pointer must stay pinned (for
    /// example by fixed) until the call returns, because the native code reads it directly.
    /// </summary>
    public class LevelingEMData
    {
        /// <summary>
        /// No managed bounds checks are done on the buffer, so the caller must make it hold at
        /// least as many doubles as the native side reads for the given counts, and columnList must
        /// hold numColumns ints. If the DLL cannot be found, the call throws DllNotFoundException.
        /// If the entry point is missing, it throws EntryPointNotFoundException.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("EM63_Library_GPA.dll", EntryPoint = "MeanLevel")]
        public static extern unsafe short MeanLevel(double* dataVector,
                                                    int numPoints,
                                                    int dataWidth,
                                                    int xCol, int yCol,
                                                    int timeCol,
                                                    int* columnList,
                                                    int numColumns,
                                                    double smallDistWindow,
                                                    double largeDistWindow,
                                                    double smallTimeWindow,
                                                    double largeTimeWindow);

        /// <summary>
        /// Has the same signature as MeanLevel, so the same pinning and buffer-size rules hold.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("EM63_Library_GPA.dll", EntryPoint = "MinLevel")]
        public static extern unsafe short MinLevel(double* dataVector,
                                                    int numPoints,
                                                    int dataWidth,
                                                    int xCol, int yCol,
                                                    int timeCol,
                                                    int* columnList,
                                                    int numColumns,
                                                    double smallDistWindow,
                                                    double largeDistWindow,
                                                    double smallTimeWindow, 
                                                    double largeTimeWindow);

        /// <summary>
        /// Takes the MeanLevel arguments plus triangleSize and binSize, which are passed by value,
        /// so the native code cannot change the caller's copies of them.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("EM63_Library_GPA.dll", EntryPoint = "ModeLevel")]
        public static extern unsafe short ModeLevel(double* dataVector,
                                                    int numPoints,
                                                    int dataWidth,
                                                    int xCol, int yCol,
                                                    int timeCol,
                                                    int* columnList,
                                                    int numColumns,
                                                    double smallDistWindow,
                                                    double largeDistWindow,
                                                    double smallTimeWindow, 
                                                    double largeTimeWindow,
                                                    int triangleSize, 
                                                    double binSize);

        /// <summary>
        /// Takes no window arguments. It takes instrumentType and thirteen double pointers, and the
        /// native code may read or write through any of them. Each pointer must therefore refer to
        /// valid, pinned storage for the whole call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("EM63_Library_GPA.dll", EntryPoint = "PBOAnalyze")]
        public static extern unsafe short PBOAnalyze(double* datavector, 
                                                    int numPoints, 
                                                    int dataWidth, 
                                                    int xCol, 
                                                    int yCol, 
                                                    int timeCol,
                                                    int* columnList, 
                                                    int numColumns, 
                                                    int instrumentType, 
                                                    double* k1, 
                                                    double* k2, 
                                                    double* a1, 
                                                    double* a2,
                                                    double* b1, 
                                                    double* b2, 
                                                    double* g1inv, 
                                                    double* g2inv, 
                                                    double* incl, 
                                                    double* azi, 
                                                    double* x, 
                                                    double* y, 
                                                    double* z);
    }
}
