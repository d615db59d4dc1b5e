/*
 * Chunk size for logs, set to 500.
 */
namespace GalmeRo.Common.Constants
{
    public static class LogConstants
    {
        public const int ChunkSize = 500;
    }
}
