/*
 * Reports the outcome of processing the queue item with the given Id: a success flag, plus error
 * comment, nullable error category, error details and output data.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.SerializationTypes
{
    public class QueueItemConfirmApiInputData
    {
        public int Id { get; set; }
        public bool IsSuccess { get; set; }
        public string ErrorComment { get; set; }
        public QueueItemErrorType? ErrorType { get; set; }
        public string ErrorDetails { get; set; }
        public string OutputData { get; set; }

        public QueueItemConfirmApiInputData() { }
    }
}
