using GalmeRo.Common.Exceptions;
using GalmeRo.Common.Constants;

namespace GalmeRo.Common.Models.QueueServiceModels;

/// <summary>
/// A queue item pushed as a draft into an existing queue.
/// </summary>
public class PushDraftQueueItemModel
{
    public string QueueName { get; set; }
    public string Data { get; set; }
    public string InputData { get; set; }
    public string Table { get; set; }
    public int Priority { get; set; }
    public DateTime? PostponeDate { get; set; }
    public DateTime? DeadlineDate { get; set; }
    public string Comment { get; set; }
    public string Reference { get; set; }
    public bool IsReferenceUnique { get; set; }
    public int? SlaTotal { get; set; }

    /// <summary>
    /// The same checks as for a new queue item (DataQueueItemModelNew.Validate).
    /// </summary>
    public void Validate()
    {
        if (string.IsNullOrWhiteSpace(Data))
        {
            throw new BusinessLogicException("Data should not be empty");
        }

        if (Priority < 0 || Priority > 2)
        {
            throw new Exception("Priority should not be less than 0 and more than 2");
        }

        if (!string.IsNullOrEmpty(Reference) && Reference.Length > QueueItems.MAX_REFERENCE_LENGTH)
        {
            throw new Exception($"Reference should not be longer than {QueueItems.MAX_REFERENCE_LENGTH}");
        }
    }
}
