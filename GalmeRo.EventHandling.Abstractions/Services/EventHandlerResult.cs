/*
 * Outcome of one event handler run, built through two factory methods that set Success to match
 * the case.
 */
namespace GalmeRo.EventHandling.Abstractions.Services;

public class EventHandlerResult
{
    public bool Success { get; set; }
    public string? ErrorMessage { get; set; }
    public string? ResultData { get; set; }
    public long? RelatedEntityId { get; set; }
    public string? RelatedEntityType { get; set; }

    /// <summary>
    /// Every parameter is optional, so SuccessResult() alone yields Success true with all other
    /// fields null.
    /// </summary>
    public static EventHandlerResult SuccessResult(string? resultData = null, long? relatedEntityId = null, string? relatedEntityType = null)
    {
        return new EventHandlerResult 
        { 
            Success = true, 
            ResultData = resultData,
            RelatedEntityId = relatedEntityId,
            RelatedEntityType = relatedEntityType
        };
    }

    /// <summary>
    /// An error message is required here, and the related entity fields stay null on failure.
    /// </summary>
    public static EventHandlerResult FailureResult(string errorMessage, string? resultData = null)
    {
        return new EventHandlerResult 
        { 
            Success = false, 
            ErrorMessage = errorMessage, 
            ResultData = resultData 
        };
    }
}
