using GalmeRo.Common.Common;
using System;

namespace GalmeRo.Common.Infrastructure.Attributes;

/// <summary>
/// Атрибут для задания SQL провайдера для CustomQuery
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class SqlProviderAttribute : Attribute
{
    /// <summary>
    /// Only one provider can be set per class, because AllowMultiple keeps its default of false.
    /// </summary>
    public SqlProvider Provider { get; }

    /// <summary>
    /// Конструктор атрибута
    /// </summary>
    /// <param name="provider">Провайдер SQL</param>
    public SqlProviderAttribute(SqlProvider provider)
    {
        Provider = provider;
    }
}
