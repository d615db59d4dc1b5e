// Stands in for Elsa 3 (Elsa.Workflows.Core): setting an entry of an activity's property bag.

namespace Elsa.Extensions;

public static class DictionaryExtensions
{
    public static void SetPropertyValue(this IDictionary<string, object> dictionary, string key, object value) => dictionary[key] = value;
}
