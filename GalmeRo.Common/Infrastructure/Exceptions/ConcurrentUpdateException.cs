using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GalmeRo.Common.Infrastructure.Exceptions;

/// <summary>
/// Исключение для обработки случая когда в базе есть более новая версия сохраняемой сущности
/// </summary>
[Serializable]
public sealed class ConcurrentUpdateException : Exception
{
    /// <summary>
    /// Конструктор исключения
    /// </summary>
    /// <param name="entities">Перечень сущностей, falied-exception для которых вызвал данное исключение</param>
    public ConcurrentUpdateException(IEnumerable<object> entities)
        : base(_message)
    {
        // Entities holds the entries whose save conflicted. The enumerable is kept by reference as
        // given.
        Entities = entities;
    }

    /// <summary>
    /// Конструктор исключения
    /// </summary>
    /// <param name="innerException">Inner-exception</param>
    /// <param name="entities">Перечень сущностей, falied-exception для которых вызвал данное исключение</param>
    public ConcurrentUpdateException(Exception innerException, IEnumerable<object> entities)
        : base(_message, innerException)
    {
        Entities = entities;
    }

    /// <summary>
    /// Both public constructors share this message, so callers tell cases apart by Entities and the
    /// inner exception.
    /// </summary>
    private const string _message = "Конкурентное изменение сущности";

    /// <summary>
    /// Перечень сущностей, falied-exception для которых вызвал данное исключение
    /// </summary>
    public IEnumerable<object> Entities { get; }

    /// <summary>
    /// Конструктор исключения
    /// </summary>
    private ConcurrentUpdateException(SerializationInfo info, StreamingContext context)
        : base(info, context) { }

#pragma warning disable SYSLIB0051 // Obsolete

    /// <summary>
    /// Добавляет в информацию о сериализации свойство <see cref="Entities"/>
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue(nameof(Entities), Entities);
        base.GetObjectData(info, context);
    }

#pragma warning restore SYSLIB0051 // Obsolete

    /// <summary>
    /// Возвращает информацию о сгенерированном исключении
    /// </summary>
    public override string ToString()
    {
        return base.ToString();
    }
}
