namespace GalmeRo.Common.Models.Enums;

/// <summary>
/// Condition of a custom filter row. The expression builders write the member name into the
/// dynamic LINQ text, as a string method (Equals, Contains, StartsWith, EndsWith) or as an
/// operator (NotEqual, GreaterThan, LessThan), so these names must stay as they are.
/// </summary>
public enum FilterConditions
{
    Equals,
    NotEqual,
    Contains,
    DoesNotContain,
    StartsWith,
    EndsWith,
    GreaterThan,
    LessThan,
    GreaterOrEqual,
    LessOrEqual,
    Between,
    DateEqual,
    On,
    Before,
    After,
    NotIn,
    NotApplicable
}
