using System;

namespace GalmeRo.Common.Attributes;

/// <summary>
/// Marks an interface as a Master business service.
/// </summary>
[AttributeUsage(AttributeTargets.Interface)]
public sealed class MasterServiceAttribute : Attribute
{
}
