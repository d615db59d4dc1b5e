using System;

namespace GalmeRo.Common.SerializationTypes
{
    /// <summary>
    /// Request to add an item to a queue. Priority, postpone date and deadline fall back to the
    /// queue's settings when they are null.
    /// </summary>
    public class QueueItemPushApiInputData
    {
        public QueueItemPushApiInputData() { }
        /// <summary>
        /// Имя очереди
        /// </summary>
        public string QueueName { get; set; }
        /// <summary>
        /// Данные элемента очереди (JSON)
        /// </summary>
        public string Data { get; set; }
        /// <summary>
        /// Данные элемента очереди для обработки (JSON)
        /// </summary>
        public string InputData { get; set; }
        
        /// <summary>
        /// Имя таблицы
        /// </summary>
        public string Table { get; set; }
        /// <summary>
        /// Приоритет элемента очереди (если не задан, то значение берется из настройки очереди)
        /// </summary>
        public int? Priority { get; set; }
        /// <summary>
        /// Дата, после которой обработка может быть выполнена (если не задан, то значение берется из настройки очереди)
        /// </summary>
        public DateTime? PostponeDate { get; set; }
        /// <summary>
        /// Крайняя дата обработки (если обработка не была успешно завершена до указанной даты, обработка может быть не выполнена вообще)
        /// (если не задан, то значение берется из настройки очереди)
        /// </summary>
        public DateTime? DeadlineDate { get; set; }
        /// <summary>
        /// Комментарий элемента очереди
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// Необязательный ключ элемента очереди. Не является его идентифицирующим признаком
        /// </summary>
        public string Reference { get; set; }
        /// <summary>
        /// признак контролировать уникальность значения свойства Reference при добавлении элемента очереди. если не задан, то = false
        /// </summary>
        public bool? IsReferenceUnique { get; set; }
        /// <summary>
        /// Признак создать отсутствующую очередь. если не задан, то = false
        /// </summary>
        public bool? CreateNewQueue { get; set; }
        /// <summary>
        /// Целевое время на выполнение обработки элемента очереди от создания для обработки до окончательного итога в секундах (если = null или = 0 то контроль отключен)
        /// </summary>
        public int? SlaTotal { get; set; }
    }
}
