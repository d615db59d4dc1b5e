/*
 * Stream helpers for a SHA-512 hex digest and a byte array copy.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace GalmeRo.Common.Extensions;

public static class StreamExtensions
{
    public static string ComputeHash(this Stream stream)
    {
        using (var hashAlgorithm = SHA512.Create())
        {
            // Hashes from the start and rewinds afterwards so the caller can read the stream
            // again; the stream must be seekable.
            stream.Position = 0;

            var hashBytes = hashAlgorithm.ComputeHash(stream);
            var sb = new StringBuilder();
            for (var i = 0; i < hashBytes.Length; i++)
            {
                sb.Append(hashBytes[i].ToString("x2"));
            }

            stream.Position = 0;

            return sb.ToString().ToUpper();
        }
    }

    public static byte[] ToBytes(this Stream stream)
    {
        using (var reader = new BinaryReader(stream))
        {
            // Reads Length bytes from the current position; disposing the BinaryReader also closes
            // the stream.
            return reader.ReadBytes((int)stream.Length);
        }
    }
}
