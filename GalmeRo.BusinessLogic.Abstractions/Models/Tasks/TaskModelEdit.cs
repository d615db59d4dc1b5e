namespace GalmeRo.BusinessLogic.Abstractions.Models.Tasks;

/// <summary>
///     Модель редактируемого задания
/// </summary>
public record TaskModelEdit : TaskModel;
