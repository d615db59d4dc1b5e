using GalmeRo.Common.Identity;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.SerializationTypes;

namespace GalmeRo.BusinessLogic.Abstractions.Models.Work;

/// <summary>
///     Модель для запуска элемента работы
/// </summary>
public sealed class WorkItemLaunchModel
{
    /// <summary>
    /// Агент
    /// </summary>
    public Common.Models.Entities.Agent Agent { get; set; }

    /// <summary>
    /// Идентификатор агента
    /// </summary>
    public long? AgentId => Agent?.Id ?? WorkItem.AgentId;
    
    /// <summary>
    /// Определение работы
    /// </summary>
    public WorkDefinition WorkDefinition { get; set; }
    
    /// <summary>
    /// Используемая версия проекта
    /// </summary>
    public RpaProjectVersion ProjectVersion { get; set; }
    
    /// <summary>
    /// Элемент работы
    /// </summary>
    public Common.Models.Entities.WorkItem WorkItem { get; set; }
    
    /// <summary>
    /// Отправляемые параметры
    /// </summary>
    public ParamsForSend SentParameters { get; set; }
    
    /// <summary>
    /// Параметры в виде строки
    /// </summary>
    public string ParametersString { get; set; }
    
    /// <summary>
    /// Статус запуска
    /// </summary>
    public WorkItemStartStatus StartStatus { get; set; }
    
    /// <summary>
    /// Комментарий к статусу запуска
    /// </summary>
    public string StartStatusComment { get; set; }

    /// <summary>
    /// Тип запуска
    /// </summary>
    public StartType StartType { get; set; }
}
