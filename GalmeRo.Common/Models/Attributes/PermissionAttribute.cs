using GalmeRo.Common.Enums;
using System;

namespace GalmeRo.Common.Models.Attributes;

/// <summary>
/// Атрибут для модели для задания полномочия, которое требуется для раздела таблиц в контроллере.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class PermissionAttribute : Attribute
{
    /// <summary>
    /// Конструктор для задания/получения полномочий модели
    /// </summary>
    /// <param name="read">Полномочие для чтения</param>
    /// <param name="create">Полномочие для создания новой записи</param>
    /// <param name="update">Полномочие для изменения записи</param>
    /// <param name="delete">Полномочие для удаления записи</param>
    public PermissionAttribute(PermissionEnum read,
        PermissionEnum create,
        PermissionEnum update,
        PermissionEnum delete)
    {
        // Read keeps the value as given, even Undefined.
        Read = read;
        // For create, update and delete, Undefined becomes null, so consumers test HasValue
        // instead of comparing with Undefined.
        Create = create == PermissionEnum.Undefined ? null : create;
        Update = update == PermissionEnum.Undefined ? null : update;
        Delete = delete == PermissionEnum.Undefined ? null : delete;
    }

    /// <summary>
    /// Полномочие для чтения
    /// </summary>
    public PermissionEnum Read { get; set; }

    /// <summary>
    /// Полномочие для создания новой записи
    /// </summary>
    public PermissionEnum? Create { get; set; }

    /// <summary>
    /// Полномочие для изменения записи
    /// </summary>
    public PermissionEnum? Update { get; set; }

    /// <summary>
    /// Полномочие для удаления записи
    /// </summary>
    public PermissionEnum? Delete { get; set; }
}
