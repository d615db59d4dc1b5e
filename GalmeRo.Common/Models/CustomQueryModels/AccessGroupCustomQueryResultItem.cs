/*
 * Flat result row for a custom access group query, carrying identity, text and audit timestamps.
 */
using System;

namespace GalmeRo.Common.Models.CustomQueryModels;

public sealed class AccessGroupCustomQueryResultItem
{
    public long Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public DateTime CreatedOn { get; set; }
    public DateTime? ModifiedOn { get; set; }
}
