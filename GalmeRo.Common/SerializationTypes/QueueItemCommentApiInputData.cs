/*
 * Pairs a queue item's ItemId with a comment string.
 */
namespace GalmeRo.Common.SerializationTypes
{
    public class QueueItemCommentApiInputData
    {
        public QueueItemCommentApiInputData() { }
        public int ItemId { get; set; }
        public string Comment { get; set; }
    }
}
