using System;
using System.Collections.Generic;

namespace GalmeRo.Common.Infrastructure.Exceptions;

/// <summary>
/// Исключение для обработки ограничений внешнего ключа
/// </summary>
public sealed class ConstraintViolationException : Exception
{
    /// <summary>
    /// Конструктор исключения
    /// </summary>
    /// <param name="innerException">Inner-exception</param>
    /// <param name="entities">Перечень сущностей, falied-exception для которых вызвал данное исключение</param>
    public ConstraintViolationException(Exception innerException, IEnumerable<object> entities)
        : base("Нарушение ограничения по внешнему ключу", innerException)
    {
        // Unlike ConcurrentUpdateException, this type has only this constructor, so it is always
        // raised with an inner exception and the affected entities.
        Entities = entities;
    }

    /// <summary>
    /// Перечень сущностей, falied-exception для которых вызвал данное исключение
    /// </summary>
    public IEnumerable<object> Entities { get; }
}
