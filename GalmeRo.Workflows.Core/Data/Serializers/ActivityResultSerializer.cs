using Newtonsoft.Json;

namespace GalmeRo.Workflows.Core.Data.Serializers;

/// <summary>
/// JSON form of activity result values, such as headers or dictionaries passed between activities.
/// </summary>
public static class ActivityResultSerializer
{
    public static string Serialize(object value)
        => JsonConvert.SerializeObject(value);

    /// <summary>
    /// Reads a JSON object; string values come back as strings, other values as their JSON types.
    /// </summary>
    public static Dictionary<string, object> DeserializeDictionary(string value)
        => JsonConvert.DeserializeObject<Dictionary<string, object>>(value) ?? [];
}
