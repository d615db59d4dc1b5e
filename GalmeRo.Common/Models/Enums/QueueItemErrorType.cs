/*
 * Classifies a queue item failure as Technical (0) or Business (1).
 */
namespace GalmeRo.Common.Models.Enums;

public enum QueueItemErrorType
{
    Technical,
    Business
}
