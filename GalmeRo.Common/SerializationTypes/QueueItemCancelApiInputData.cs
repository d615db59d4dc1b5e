/*
 * Identifies a queue item by Id and carries a comment for its cancellation.
 */
namespace GalmeRo.Common.SerializationTypes
{
    public class QueueItemCancelApiInputData
    {
        public QueueItemCancelApiInputData() { }
        public int Id { get; set; }
        public string Comment { get; set; }
    }
}
