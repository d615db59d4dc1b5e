using GalmeRo.Common.Identity;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.SerializationTypes;

namespace GalmeRo.BusinessLogic.Abstractions.Models.Work;

/// <summary>
///     Модель запуска работы
/// </summary>
public class WorkLaunchModel
{
    /// <summary>
    /// Идентификатор определения работ
    /// </summary>
    public long WorkDefinitionId { get; set; }

    /// <summary>
    /// Тип запуска
    /// </summary>
    public StartType StartType { get; set; }
    
    /// <summary>
    /// Идентификатор схемы процесса
    /// </summary>
    public long? WorkflowSchemaId { get; set; }
    
    /// <summary>
    /// Идентификатор блока схемы процесса
    /// </summary>
    public Guid? WorkflowSchemaBlockId { get; set; }
    
    /// <summary>
    /// Отправляемые параметры
    /// </summary>
    public ParamsForSend SentParameters { get; set; }
    
    /// <summary>
    /// Необходимо ли проверять ресурсы
    /// </summary>
    public bool ValidateResources { get; set; }

    /// <summary>
    /// Пользователь Мастера
    /// </summary>
    public IMasterUser User { get; set; }
}
