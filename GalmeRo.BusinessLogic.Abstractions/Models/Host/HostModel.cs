namespace GalmeRo.BusinessLogic.Abstractions.Models.Host;

public record HostModel
{
    /// <summary>
    /// Nullable backing field, so a limit that was never set reads as 0 instead of failing.
    /// </summary>
    private int? _agentsLimit;

    /// <summary>
    /// Id
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// Наименование
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Ключ
    /// </summary>
    public Guid Key { get; set; }

    /// <summary>
    /// Описание
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Флаг указывающий, что необходимо заходить с учетными данными
    /// </summary>
    public bool WithCredential { get; set; }

    public int? ScreenWidth { get; set; }

    public int? ScreenHeight { get; set; }

    /// <summary>
    /// Максимальное количество агентов
    /// </summary>
    public int AgentsLimit
    {
        // An unset limit returns 0.
        get => _agentsLimit.GetValueOrDefault();
        set => _agentsLimit = value;
    }

    /// <summary>
    /// Группа субъектов доступа
    /// </summary>
    public long? AccessGroupId { get; set; }
}

/// <summary>
/// Модель для редактирования
/// </summary>
public record HostModelEdit : HostModel;

/// <summary>
/// Модель для создания
/// </summary>
public record HostModelNew : HostModel;
