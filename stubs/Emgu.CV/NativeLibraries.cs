// Part of the Emgu.CV stand-in (Emgu.CV package, not served here): load order of native libraries.
// OpenCvSharp4's native library exports its own built-in copies of libpng, libjpeg and libzstd. When
// it loads the system copies first (through GTK), their internal calls bind to its built-in copies,
// and a later user of the system copies in the same process (Leptonica, under the TesseractOCR
// replacement) crashes. Loading the system copies on their own before OpenCvSharp4 keeps them whole.

using System.Runtime.InteropServices;

namespace Emgu.CV;

internal static class NativeLibraries
{
    private static readonly string[] SystemImageLibraries = ["libpng16.so.16", "libjpeg.so.62", "libzstd.so.1"];

    static NativeLibraries()
    {
        if (OperatingSystem.IsLinux())
        {
            foreach (var library in SystemImageLibraries)
            {
                NativeLibrary.TryLoad(library, out _);
            }
        }
    }

    /// <summary>
    /// Runs the static constructor once, before the first OpenCvSharp4 call.
    /// </summary>
    internal static void EnsureLoadOrder()
    {
    }
}
