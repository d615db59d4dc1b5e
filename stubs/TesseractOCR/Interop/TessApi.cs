// Part of the TesseractOCR replacement (the TesseractOCR package, not served here): the calls into
// Debian's libtesseract (libtesseract.so.5) through its C API (tesseract/capi.h).

using System.Runtime.InteropServices;

namespace TesseractOCR.Interop;

internal static class TessApi
{
    private const string Library = "libtesseract.so.5";

    [DllImport(Library)]
    public static extern IntPtr TessBaseAPICreate();

    [DllImport(Library)]
    public static extern void TessBaseAPIDelete(IntPtr handle);

    [DllImport(Library)]
    public static extern int TessBaseAPIInit2(IntPtr handle,
        [MarshalAs(UnmanagedType.LPUTF8Str)] string datapath,
        [MarshalAs(UnmanagedType.LPUTF8Str)] string language,
        int oem);

    [DllImport(Library)]
    public static extern void TessBaseAPISetPageSegMode(IntPtr handle, int mode);

    [DllImport(Library)]
    public static extern void TessBaseAPISetImage2(IntPtr handle, IntPtr pix);

    [DllImport(Library)]
    public static extern void TessBaseAPISetRectangle(IntPtr handle, int left, int top, int width, int height);

    [DllImport(Library)]
    public static extern int TessBaseAPIRecognize(IntPtr handle, IntPtr monitor);

    [DllImport(Library)]
    public static extern IntPtr TessBaseAPIGetUTF8Text(IntPtr handle);

    [DllImport(Library)]
    public static extern int TessBaseAPIMeanTextConf(IntPtr handle);

    [DllImport(Library)]
    public static extern IntPtr TessBaseAPIGetIterator(IntPtr handle);

    [DllImport(Library)]
    public static extern void TessBaseAPIClear(IntPtr handle);

    [DllImport(Library)]
    public static extern void TessDeleteText(IntPtr text);

    [DllImport(Library)]
    public static extern void TessResultIteratorDelete(IntPtr handle);

    [DllImport(Library)]
    public static extern IntPtr TessResultIteratorGetPageIterator(IntPtr handle);

    [DllImport(Library)]
    public static extern IntPtr TessResultIteratorGetUTF8Text(IntPtr handle, int level);

    [DllImport(Library)]
    public static extern float TessResultIteratorConfidence(IntPtr handle, int level);

    [DllImport(Library)]
    public static extern int TessPageIteratorNext(IntPtr handle, int level);

    [DllImport(Library)]
    public static extern int TessPageIteratorIsAtFinalElement(IntPtr handle, int level, int element);

    [DllImport(Library)]
    public static extern int TessPageIteratorBoundingBox(IntPtr handle, int level, out int left, out int top, out int right, out int bottom);

    /// <summary>
    /// Takes a text Tesseract allocated, returns it as a string and frees it; null for no text.
    /// </summary>
    public static string? TakeText(IntPtr text)
    {
        if (text == IntPtr.Zero)
        {
            return null;
        }

        try
        {
            return Marshal.PtrToStringUTF8(text);
        }
        finally
        {
            TessDeleteText(text);
        }
    }
}
