/*
 * List filter that adds an optional workflow instance Guid to the base fields.
 */
using System;

namespace GalmeRo.Common.Filters.Models.Filters.Workflows;

public sealed class WorkflowLogListFilter : ListFilterBase
{
    public Guid? WorkflowInstanceId { get; set; }
}
