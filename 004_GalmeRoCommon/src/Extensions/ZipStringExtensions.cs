using System.IO;
using System.IO.Compression;
using System.Text;

namespace GalmeRo.Common.Extensions;

public static class ZipStringExtensions
{
    public static byte[] ToZipBytes(this string inputString)
    {
        using (var streamOutput = new MemoryStream())
        {
            // The GZip stream must be disposed before ToArray so the final block and trailer are
            // flushed into the output.
            using (var zipper = new GZipStream(streamOutput, CompressionLevel.SmallestSize))
            {
                // ASCII encoding turns non-ASCII characters into '?', so the text does not
                // round-trip exactly.
                var bytes = Encoding.ASCII.GetBytes(inputString);
                zipper.Write(bytes, 0, bytes.Length);
            }

            return streamOutput.ToArray();
        }
    }
}
