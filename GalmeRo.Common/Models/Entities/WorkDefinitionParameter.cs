/*
 * One argument override for a WorkDefinition, optionally linked to an RpaParameter. Its value is
 * kept as a string beside a type name of up to 50 characters.
 */
using System;
using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// Переопределение аргументов в контексте <see cref="WorkDefinition"/>
/// </summary>
public class WorkDefinitionParameter : IEntity
{
    [Key]
    public long Id { get; set; }

    public long WorkDefinitionId { get; set; }
    public WorkDefinition WorkDefinition { get; set; }

    [MaxLength(100)]
    public string Name { get; set; }
    public string Description { get; set; }

    public long? RpaParameterId { get; set; }
    public RpaParameter RpaParameter { get; set; }

    /// <summary>
    /// The value is text regardless of Type, so readers must convert it themselves.
    /// </summary>
    public string ParameterValue { get; set; }

    [MaxLength(50)]
    public string Type { get; set; }

    public string UserName { get; set; }

    [Obsolete("Поле попало по ошибке, его надо будет убрать")]
    public long? AccessGroupId { get; set; }
}
