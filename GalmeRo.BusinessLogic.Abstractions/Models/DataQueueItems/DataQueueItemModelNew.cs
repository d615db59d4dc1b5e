/*
 * Input for creating a queue item. The constructor fills defaults and Validate checks the values.
 * The constructor does not call Validate, so callers must invoke it themselves before relying on
 * the values.
 */
using GalmeRo.Common.Constants;
using GalmeRo.Common.Exceptions;

namespace GalmeRo.BusinessLogic.Abstractions.Models.DataQueueItems;

public class DataQueueItemModelNew
{
	public string Data { get; set; }
	public int Priority { get; set; }
	public DateTime? PostponeDate { get; set; }
	public DateTime? DeadlineDate { get; set; }
	public string Comment { get; set; }
	public string Reference { get; set; }
	public bool? IsReferenceUnique { get; set; }
	public string InputData { get; set; }
	public string Table { get; set; }
	public bool CreateNewQueue { get; set; }
	public int? SlaTotal { get; set; }

	public DataQueueItemModelNew(string data, int? priority = null, DateTime? postponeDate = null, DateTime? deadlineDate = null,
								 string comment = null, string reference = null, bool? isReferenceUnique = null,
								 string inputData = null, string table = null, bool? createNewQueue = false, int? slaTotal = null)
	{
		Data = data;
		// A null priority becomes 1, which lies inside the 0 to 2 range that Validate accepts.
		Priority = priority ?? 1;
		PostponeDate = postponeDate;
		DeadlineDate = deadlineDate;
		Comment = comment;
		Reference = reference;
		IsReferenceUnique = isReferenceUnique;
		InputData = inputData;
		Table = table;
		// A null createNewQueue becomes false, so the property is never left unset.
		CreateNewQueue = createNewQueue ?? false;
		SlaTotal = slaTotal;
	}

	/// <summary>
	/// Throws on the first failed check. An empty or whitespace Data raises BusinessLogicException,
	/// while the priority and reference checks raise a plain Exception.
	/// </summary>
	public void Validate()
	{
		if (string.IsNullOrWhiteSpace(Data))
		{
			throw new BusinessLogicException("Data should not be empty");
		}

		// The bounds are inclusive: 0, 1 and 2 pass, while -1 or 3 throw.
		if (Priority < 0 || Priority > 2)
		{
			throw new Exception("Priority should not be less than 0 and more than 2");
		}

		// A null or empty Reference skips the length check entirely.
		if (!string.IsNullOrEmpty(Reference) && Reference.Length > QueueItems.MAX_REFERENCE_LENGTH)
		{
			throw new Exception($"Reference should not be longer than {QueueItems.MAX_REFERENCE_LENGTH}");
		}
	}
}
