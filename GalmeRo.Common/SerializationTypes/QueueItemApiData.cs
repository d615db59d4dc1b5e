using System;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.SerializationTypes
{
    /// <summary>
    /// Queue item as returned by the API, with status, timing, retry, error and SLA fields.
    /// </summary>
    public class QueueItemApiData
    {
        public int Id { get; set; }
        /// <summary>
        /// Статус элемента очереди
        /// </summary>
        public QueueItemStatus Status { get; set; }
        /// <summary>
        /// Время создания элемента очереди
        /// </summary>
        public DateTime CreationTime { get; set; }
        /// <summary>
        /// Время окончательного завершения (со статусом SUCCESSFUL или FAILED) обработки элемента очереди
        /// </summary>
        public DateTime? ProcessEndTime { get; set; }
        /// <summary>
        /// Данные элемента очереди (JSON)
        /// </summary>
        public string Data { get; set; }
        /// <summary>
        /// Приоритет элемента очереди для поиска следующего доступного (статус NEW)
        /// </summary>
        public int Priority { get; set; }
        /// <summary>
        /// Дата, до которой обработка была отложена вручную из-за ошибки. Учитывается только для элементов
        /// очереди,которые были добавлены в очередь в статусе NEW
        /// </summary>
        public DateTime? PostponeDate { get; set; }
        /// <summary>
        /// Крайняя дата обработки (если обработка не была успешно завершена до указанной даты, обработка может быть
        /// не выполнена вообще)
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
        /// Категория ошибки (если была) удачно завершенного элемента очереди (APPLICATION, BUSINESS)
        /// </summary>
        public QueueItemErrorType? ErrorType { get; set; }
        /// <summary>
        /// Ошибка (сообщение) удачно завершенного элемента очереди
        /// </summary>
        public string ErrorComment { get; set; }
        /// <summary>
        /// Деталь ошибки, не завершенного успешно элемента очереди
        /// </summary>
        public string ErrorDetails { get; set; }
        /// <summary>
        /// Текущее число попыток повторной обработки неудачно завершенного элемента очереди (после исчерпания попыток, элемент переходит в окончание со статусом FATAL)
        /// </summary>
        public int? CurrentRetryNumber { get; set; }
        /// <summary>
        /// Время, если была последняя попытка повторной обработки неудачно завершенного элемента очереди (проверяется свойство CurrentRetryNumber неравно 0)
        /// </summary>
        public DateTime? LastRetryTime { get; set; }
        /// <summary>
        /// Время начала обработки не завершенного или удачного элемента очереди
        /// </summary>
        public DateTime? ProcessStartTime { get; set; }
        /// <summary>
        /// Данные элемента очереди для обработки (JSON)
        /// </summary>
        public string InputData { get; set; }
        /// <summary>
        /// Выводимые данные элемента очереди
        /// </summary>
        public string OutputData { get; set; }
        /// <summary>
        /// Имя таблицы
        /// </summary>
        public string Table { get; set; }
        /// <summary>
        /// Продолжительность обработки элемента очереди. Время от создания для обработки до окончательного итога в секундах
        /// </summary>
        public double? DurationTotal { get; set; }
        /// <summary>
        /// Продолжительность обработки элемента очереди. Время от начала процесса обработки до окончательного итога в секундах
        /// </summary>
        public double? DurationProcess { get; set; }
        /// <summary>
        /// Целевое время на выполнение обработки элемента очереди от создания для обработки до окончательного итога в секундах (если = null или = 0 то контроль отключен)
        /// </summary>
        public int? SlaTotal { get; set; }
        /// <summary>
        /// Признак ошибки при выполнении SLA SlaTotal
        /// </summary>
        public bool SlaTotalFailed { get; set; }
        /// <summary>
        /// Максимальное значение повторных обработок
        /// </summary>
        public int MaxQueueRetries { get; set; }

        /// <summary>
        /// Requires queueItem.Queue to be loaded, because MaxQueueRetries is read from it. A null
        /// Queue throws here.
        /// </summary>
        public static explicit operator QueueItemApiData (DataQueueItem queueItem)
        {
            // The long entity Id is cast to int. DurationTotal is in seconds from creation to the
            // final outcome, and DurationProcess is in seconds from the start of processing.
            return new QueueItemApiData()
            {
                Id = (int) queueItem.Id,
                
                Status = queueItem.Status,
                CreationTime = queueItem.CreationTime,
                ProcessEndTime = queueItem.ProcessEndTime,
                Data = queueItem.Data,
                Priority = queueItem.Priority,
                PostponeDate = queueItem.PostponeDate,
                DeadlineDate = queueItem.DeadlineDate,
                Comment = queueItem.Comment,
                
                Reference = queueItem.Reference,
                ErrorType = queueItem.ErrorType,
                ErrorComment = queueItem.ErrorComment,
                ErrorDetails = queueItem.ErrorDetails,
                CurrentRetryNumber = queueItem.CurrentRetryNumber,
                LastRetryTime = queueItem.LastRetryTime,
                ProcessStartTime = queueItem.ProcessStartTime,
                InputData = queueItem.InputData,
                OutputData = queueItem.OutputData,
                Table = queueItem.Table,
                DurationProcess = queueItem.DurationProcess,
                DurationTotal = queueItem.DurationTotal,
                SlaTotal = queueItem.SlaTotal,
                SlaTotalFailed = queueItem.SlaTotalFailed,
                MaxQueueRetries = queueItem.Queue.MaxRetries
            };
        }
    }
}
