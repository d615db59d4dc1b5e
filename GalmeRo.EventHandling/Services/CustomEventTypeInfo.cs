/*
 * Immutable record of a custom event type's identity, schema and category.
 */
using GalmeRo.EventHandling.Abstractions.Enums;

namespace GalmeRo.EventHandling.Services;

public record CustomEventTypeInfo(long Id, string Name, string DisplayName, string DataSchema, EventCategory Category);
