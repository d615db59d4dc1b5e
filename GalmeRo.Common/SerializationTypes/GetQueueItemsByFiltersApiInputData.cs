using System;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.SerializationTypes
{
    /// <summary>
    /// Filter for searching queue items. Statuses is a ";"-separated list, for example "NEW;RETRY",
    /// or "*" to select every status.
    /// </summary>
    public class GetQueueItemsByFiltersApiInputData
    {
        public GetQueueItemsByFiltersApiInputData() { }
        /// <summary>
        /// MaxItems and SkipItems page the result, for example skip 20 and take 10 to get the third
        /// page of ten.
        /// </summary>
        public string QueueName { get; set; }
        /// <summary>
        /// Максимальное количество элементов возвращаемых из функции
        /// </summary>
        public int? MaxItems { get; set; }
        /// <summary>
        /// Статусы искомых элементов очереди (NEW, IN_PROGRESS, SUCCESSFUL, FAILED, RETRY, FATAL, CANCELED)
        /// без учета регистра. Можно указать любое число статусов, разделяя их символом “;” или задать значение равное
        /// “*”, чтобы выбрать все записи независимо от статуса.
        /// </summary>
        public string Statuses { get; set; }
        /// <summary>
        /// Дата начала для поиска записей в промежутке дат (задается в формате ISO 8601)
        /// </summary>
        public DateTime? CreationStartDate { get; set; }
        /// <summary>
        /// Дата окончания для поиска записей в промежутке дат (задается в формате ISO 8601)
        /// </summary>
        public DateTime? CreationEndDate { get; set; }
        /// <summary>
        /// Приоритет элементов очереди для отбора
        /// </summary>
        public int? Priority { get; set; }
        /// <summary>
        /// Неуникальный идентифицирующий ключ элементов очереди
        /// </summary>
        public string Reference { get; set; }
        /// <summary>
        /// Комментарий в элементе очереди
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// Категория ошибки (APPLICATION, BUSINESS)
        /// </summary>
        public QueueItemErrorType? ErrorType { get; set; }
        /// <summary>
        /// Ошибка удачно завершенного элемента очереди
        /// </summary>
        public string ErrorComment { get; set; }
        /// <summary>
        /// Признак выполнить поиск без учета регистра равенство полей Comment и Reference
        /// </summary>
        public bool? UseReferenceStartsWith { get; set; }
        /// <summary>
        /// Количество пропущенных из выборки элементов
        /// </summary>
        public int? SkipItems { get; set; }
    }
}
