/*
 * Extension methods that read named values out of a list of v1 activity parameters, where every
 * value is held as a string, and turn them into typed values. The generic getters share
 * ConvertValue for enum and IConvertible conversion. The single-parameter helpers split
 * colon-delimited references made of an activity GUID and a result name, plus an operator and a
 * value for comparisons.
 */
using System.Globalization;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Core.Exceptions;

namespace GalmeRo.Workflows.Migrator.Models;

public static class ActivityParameterV1Extensions
{
    /// <summary>
    /// Throws ActivityExecutionException carrying the name when the parameter is absent or its
    /// value is empty; text that fails conversion surfaces the conversion's own exception instead.
    /// </summary>
    public static TParameter? GetRequiredValue<TParameter>(this List<ActivityParameter_v1> parameters, string name)
        where TParameter : IConvertible
    {
        // Name matching ignores case under the current culture, and Find returns the first match
        // if names repeat.
        var strValue = parameters.Find(p => p.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase))?.Value;

        if (string.IsNullOrEmpty(strValue))
        {
            throw new ActivityExecutionException(name);
        }

        return ConvertValue<TParameter>(strValue);
    }

    public static Guid GetRequiredGuid(this List<ActivityParameter_v1> parameters, string name)
    {
        // Uses GetValue's exact, case-sensitive name match, unlike the generic getters.
        var value = GetValue(parameters, name);

        // A parsed Guid.Empty is rejected the same way as text that fails to parse.
        if (!Guid.TryParse(value, out var id) || id == Guid.Empty)
        {
            throw new ActivityExecutionException(name);
        }

        return id;
    }

    public static DateTime? GetDateTime(this List<ActivityParameter_v1> parameters, string name)
    {
        var value = GetValue(parameters, name);

        // Only text in the "U" universal full date/time pattern parses; anything else, including a
        // missing parameter, yields null, and a parsed value is returned with Utc kind.
        return DateTime.TryParseExact(value, "U", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal,
            out var dateTime)
            ? DateTime.SpecifyKind(dateTime.ToUniversalTime(), DateTimeKind.Utc)
            : null;
    }

    public static string? GetValue(this List<ActivityParameter_v1> parameters, string name)
    {
        // Ordinal, case-sensitive comparison, so "Id" does not find a parameter named "id".
        return parameters.Find(p => p.Name == name)?.Value;
    }

    public static TParameter? GetValue<TParameter>(this List<ActivityParameter_v1> parameters, string name)
        where TParameter : IConvertible
    {
        var strValue = parameters.Find(p => p.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase))?.Value;

        // Missing or empty gives default, e.g. 0 for int or null for string.
        if (string.IsNullOrEmpty(strValue)) return default;

        return ConvertValue<TParameter>(strValue);
    }

    public static TParameter? GetNullableValue<TParameter>(this List<ActivityParameter_v1> parameters, string name)
        where TParameter : struct, IConvertible
    {
        var strValue = parameters.Find(p => p.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase))?.Value;

        // The struct constraint lets this return null instead of default, so a missing int reads
        // as null rather than 0.
        if (string.IsNullOrEmpty(strValue)) return null;

        return ConvertValue<TParameter>(strValue);
    }

    private static TParameter ConvertValue<TParameter>(string strValue)
    {
        Type type = typeof(TParameter);

        if (type.IsEnum)
        {
            // Enum.Parse is case-sensitive here and also accepts numeric text.
            return (TParameter)Enum.Parse(typeof(TParameter), strValue);
        }
        
        if (type == typeof(DateTime) || type == typeof(Guid))
        {
            // GetDateTime and GetRequiredGuid parse these types themselves; the generic getters
            // refuse them.
            throw new NotSupportedException();
        }

        // Convert.ChangeType uses the current culture, so "1.5" and "1,5" parse differently across
        // locales; unconvertible text throws.
        return (TParameter)Convert.ChangeType(strValue, type);
    }
    
    /// <summary>
    /// Null or non-integer text gives null rather than throwing.
    /// </summary>
    public static long? GetMasterListItemId(this ActivityParameter_v1 parameter)
    {
        // validate and return the MasterListItemId
        if(long.TryParse(parameter.Value, out var masterListItemId))
        {
            return masterListItemId;
        }
        return null;
    }
    
    public static ActivityResultParameter? GetActivityResultParameter(this ActivityParameter_v1 parameter)
    {
        if (!string.IsNullOrEmpty(parameter.Value))
        {
            // Accepts "<guid>:<name>", e.g. "<guid>:Total" gives ResultName "Total"; the name is
            // everything after the GUID's colon and may itself contain colons.
            var exp = new Regex("^([0-9a-fA-F]{8}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{12}):(.*)$");
            var match = exp.Matches(parameter.Value!);
            if (match is { Count: 1 })
            {
                var groups = match[0]?.Groups;
                // Once the pattern matches there are always three groups: the whole match plus two
                // captures.
                if (groups is { Count: 3 })
                {
                    return new ActivityResultParameter()
                           {
                               ActivityId = new Guid(match[0].Groups[1].Value),
                               ResultName = match[0].Groups[2].Value
                           };
                }
            }
        }

        return null;
    }

    public static ComparisonParameter? GetComparisonParameter(this ActivityParameter_v1 parameter)
    {
        if (!string.IsNullOrEmpty(parameter.Value))
        {
            // Captures GUID, result name (letters, digits, '-' and '_'), operator word, and the
            // remaining text as the comparison value, which may contain colons.
            var exp = new Regex("^([0-9a-fA-F]{8}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{12}):([a-zA-Z0-9-_]*):([a-zA-Z]*):(.*)$");
            var match = exp.Matches(parameter.Value!);
            if (match is { Count: 1 })
            {
                var groups = match[0]?.Groups;
                // The operator must name a ComparisonOperators member with exact case; otherwise
                // the whole parameter yields null.
                if (groups is { Count: 5 } && Enum.TryParse<ComparisonOperators>(match[0].Groups[3].Value, out var comparisonOperator))
                {
                    return new ComparisonParameter()
                    {
                        ActivityResult = new ActivityResultParameter()
                        {
                            ActivityId = new Guid(match[0].Groups[1].Value),
                            ResultName = match[0].Groups[2].Value
                        },
                        ComparisonOperator = comparisonOperator,
                        ComparisonValue = match[0].Groups[4].Value
                    };
                }
            }
        }

        return null;
    }
}
