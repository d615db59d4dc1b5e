namespace GalmeRo.BusinessLogic.Abstractions.Models.Tasks;

/// <summary>
///     Модель создаваемого задания
/// </summary>
public record TaskModelNew : TaskModel;
