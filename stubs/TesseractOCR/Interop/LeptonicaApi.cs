// Part of the TesseractOCR replacement (the TesseractOCR package, not served here): the calls into
// Debian's Leptonica (liblept.so.5), the image library Tesseract reads its images from.

using System.Runtime.InteropServices;

namespace TesseractOCR.Interop;

internal static class LeptonicaApi
{
    private const string Library = "liblept.so.5";

    [DllImport(Library)]
    public static extern IntPtr pixReadMem(byte[] data, nuint size);

    [DllImport(Library)]
    public static extern int pixWriteImpliedFormat([MarshalAs(UnmanagedType.LPUTF8Str)] string filename, IntPtr pix, int quality, int progressive);

    [DllImport(Library)]
    public static extern IntPtr pixClone(IntPtr pix);

    [DllImport(Library)]
    public static extern void pixDestroy(ref IntPtr pix);

    [DllImport(Library)]
    public static extern int pixGetWidth(IntPtr pix);

    [DllImport(Library)]
    public static extern int pixGetHeight(IntPtr pix);

    [DllImport(Library)]
    public static extern int pixGetDepth(IntPtr pix);

    [DllImport(Library)]
    public static extern IntPtr pixConvertRGBToGray(IntPtr pix, float rwt, float gwt, float bwt);

    [DllImport(Library)]
    public static extern int pixOtsuAdaptiveThreshold(IntPtr pix, int sx, int sy, int smoothx, int smoothy, float scorefract, IntPtr ppixth, out IntPtr ppixd);

    [DllImport(Library)]
    public static extern IntPtr pixDeskewGeneral(IntPtr pix, int redsweep, float sweeprange, float sweepdelta, int redsearch, int thresh, out float angle, out float conf);
}
