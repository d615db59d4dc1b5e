/*
 * Event classes; Undefined is zero, so default(EventCategory) yields it.
 */
namespace GalmeRo.EventHandling.Abstractions.Enums;

public enum EventCategory
{
    Undefined = 0,
    Custom = 1,
    External = 2
}
