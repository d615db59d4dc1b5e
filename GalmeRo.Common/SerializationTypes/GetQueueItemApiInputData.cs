namespace GalmeRo.Common.SerializationTypes
{
    /// <summary>
    /// Request for the next available item in a queue with status NEW, optionally matched by
    /// reference, priority or comment.
    /// </summary>
    public class GetQueueItemApiInputData
    {
        public GetQueueItemApiInputData() { }
        /// <summary>
        /// Any of the criteria below can be left null.
        /// </summary>
        public string QueueName { get; set; }
        /// <summary>
        /// Reference ключ элемента для поиска следующего доступного (статус NEW)
        /// </summary>
        public string Reference { get; set; }
        /// <summary>
        /// Приоритет для поиска следующего доступного (статус NEW)
        /// </summary>
        public int? Priority { get; set; }
        /// <summary>
        /// Комментарий для поиска следующего доступного (статус NEW)
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// Признак выполнить поиск без учета регистра равенство полей Comment и Reference
        /// </summary>
        public bool? UseReferenceStartsWith { get; set; }
    }
}
