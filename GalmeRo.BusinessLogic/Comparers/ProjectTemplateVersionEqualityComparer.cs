/*
 * Compares project template versions by Id alone, so two loaded copies of the same stored version
 * count as one, for example in Distinct or a HashSet.
 */
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Comparers;

/// <summary>
/// Two project template versions are equal when their Ids match.
/// </summary>
public sealed class ProjectTemplateVersionEqualityComparer : IEqualityComparer<RpaProjectTemplateVersion>
{
    public bool Equals(RpaProjectTemplateVersion? x, RpaProjectTemplateVersion? y)
    {
        if (ReferenceEquals(x, y))
        {
            return true;
        }

        if (x is null || y is null)
        {
            return false;
        }

        return x.Id == y.Id;
    }

    public int GetHashCode(RpaProjectTemplateVersion obj)
    {
        // Hashes only Id, which keeps equal versions in the same bucket as Equals requires.
        return obj.Id.GetHashCode();
    }
}
