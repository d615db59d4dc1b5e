using GalmeRo.Common.Exceptions;

namespace GalmeRo.BusinessLogic.Exceptions;

/// <summary>
/// Raised when an entity cannot be deleted because other entities refer to it.
/// References maps the id of each referring entity to its name.
/// </summary>
public class ReferencesFoundException : BusinessLogicException
{
    public ReferencesFoundException(ReferenceType referenceType, Dictionary<long, string> references)
        : base($"{referenceType} is referenced by: {string.Join(", ", references.Values)}")
    {
        ReferenceType = referenceType;
        References = references;
    }

    public ReferenceType ReferenceType { get; }

    public Dictionary<long, string> References { get; }
}
