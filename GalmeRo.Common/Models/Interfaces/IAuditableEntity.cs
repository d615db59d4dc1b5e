/*
 * Entity with creation and modification stamps; ModifiedOn is nullable, unlike CreatedOn.
 */
using System;

namespace GalmeRo.Common.Models.Interfaces;

public interface IAuditableEntity : IEntity
{
    DateTime CreatedOn { get; set; }

    string CreatedBy { get; set; }

    DateTime? ModifiedOn { get; set; }

    string ModifiedBy { get; set; }
}
