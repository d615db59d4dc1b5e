/*
 * Marks a resource as Free (0) or Locked (1).
 */
namespace GalmeRo.Common.Models.Enums;

public enum IsFree
{
    Free,
    Locked
}
