/*
 * Describes the result of processing one queue item: a success flag plus optional error comment,
 * error type, details and output.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Models.DataQueueItems;

public record DataQueueItemConfirmModel(int DataQueueItemId, bool IsSuccess, string ErrorComment = null, QueueItemErrorType? ErrorType = null,
										string ErrorDetails = null, string OutputData = null);
