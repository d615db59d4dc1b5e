/*
 * Queue item reference limits: a length of 500 and 2048 bytes.
 */
namespace GalmeRo.Common.Constants;

public static class QueueItems
{
    public const int MAX_REFERENCE_LENGTH = 500;
    public const int MAX_REFERENCE_BYTES = 2048;
}
