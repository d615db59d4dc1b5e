using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.SerializationTypes;

namespace GalmeRo.BusinessLogic.Abstractions.Models.Work;

/// <summary>
/// Модель для создания элементов работ для очереди данных
/// </summary>
public class WorkItemsForDataQueueModelCreate
{
    /// <summary>
    /// Идентификатор определения работы
    /// </summary>
    public long WorkDefinitionId { get; set; }
    
    /// <summary>
    /// Количество элементов работ
    /// </summary>
    public int WorkItemsCount { get; set; }
    
    /// <summary>
    /// Идентификатор схемы процесса
    /// </summary>
    public long? WorkflowSchemaId { get; set; }
    
    /// <summary>
    /// Идентификатор блока схемы процесса
    /// </summary>
    public Guid? WorkflowSchemaIdBlockId { get; set; }
    
    /// <summary>
    /// Идентификатор очереди данных
    /// </summary>
    public long? DataQueueId { get; set; }

    /// <summary>
    /// Отправляемые параметры
    /// </summary>
    public ParamsForSend SentParameters { get; set; }

    /// <summary>
    /// Тип запуска
    /// </summary>
    public StartType StartType { get; set; }
}
