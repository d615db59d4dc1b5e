using System;

namespace GalmeRo.Common.Infrastructure.Exceptions;

/// <summary>
/// Исключение для обработки случая когда сущность не найдена по заданному фильтру
/// </summary>
public sealed class ItemNotFoundException : ApplicationException
{
    /// <summary>
    /// These message-only constructors leave both EntityName and Id null.
    /// </summary>
    public ItemNotFoundException() { }
    public ItemNotFoundException(string message) : base(message) { }
    public ItemNotFoundException(string message, Exception inner) : base(message, inner) { }

    /// <summary>
    /// Конструктор исключения
    /// </summary>
    /// <param name="entityType">Тип сущности, из за которой прешло исключение</param>
    public ItemNotFoundException(Type entityType)
        : base("Could not find " + entityType.Name + " by defined ID")
    {
        // Id stays null when only the type is known. EntityName holds the short type name without
        // its namespace.
        EntityName = entityType.Name;
    }

    /// <summary>
    /// Конструктор исключения
    /// </summary>
    /// <param name="entityType">Тип сущности, из за которой прешло исключение</param>
    /// <param name="entityKey">Id сущности из за которой прешло исключение</param>
    public ItemNotFoundException(Type entityType, object entityKey)
        : base($"Could not find {entityType.Name} with Id: {entityKey}")
    {
        EntityName = entityType.Name;
        // The key is kept as text through ToString, so composite or non-numeric keys also fit. A
        // null key leaves Id null, and the message then shows an empty id.
        Id = entityKey?.ToString();
    }

    /// <summary>
    /// Id сущности из за которой прешло исключение
    /// </summary>
    public string Id { get; }

    /// <summary>
    /// Тип сущности, из за которой прешло исключение
    /// </summary>
    public string EntityName { get; }
}
