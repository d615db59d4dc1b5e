/*
 * Compresses a string into gzip bytes, using UTF-8 and the smallest-size compression level.
 */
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
            // The gzip stream must be disposed before ToArray so that its remaining data and
            // footer reach the memory stream.
            using (var zipper = new GZipStream(streamOutput, CompressionLevel.SmallestSize))
            {
                // UTF-8 encoding keeps non-ASCII characters and matches ASCII for plain ASCII text.
                var bytes = Encoding.UTF8.GetBytes(inputString);
                zipper.Write(bytes, 0, bytes.Length);
            }

            return streamOutput.ToArray();
        }
    }
}
