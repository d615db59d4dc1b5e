/*
 * All four members have defaults, so the record can be built with no arguments.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.DataQueueItems;

public record DataQueueItemParameters(
    string Reference = null,
    int? Priority = default,
    string Comment = null,
    bool UseReferenceStartsWith = false);
