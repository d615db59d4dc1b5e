using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using GalmeRo.Workflows.Contracts.Models.Parameters;

namespace GalmeRo.Workflows.Core.Data.Serializers;

/// <summary>
/// JSON form of activity parameter lists. Each parameter carries a "$type" discriminator with its
/// short record name, e.g. "PlainTextParameter" or "SelectorParameter&lt;LongData&gt;"; only the
/// parameter and selector data records are accepted as types. Enums are written as numbers.
/// </summary>
public static class ActivityParametersSerializer
{
    /// <summary>
    /// Shared with the schema serializer, so parameters read the same inside a whole schema.
    /// </summary>
    internal static readonly JsonSerializerSettings Settings = new()
    {
        TypeNameHandling = TypeNameHandling.Auto,
        SerializationBinder = new ParameterTypesBinder()
    };

    public static string Serialize(List<ActivityParameter> parameters)
        => JsonConvert.SerializeObject(parameters, typeof(List<ActivityParameter>), Settings);

    /// <summary>
    /// Empty or "null" text gives an empty list.
    /// </summary>
    public static List<ActivityParameter> Deserialize(string payload)
        => (string.IsNullOrEmpty(payload) ? null : JsonConvert.DeserializeObject<List<ActivityParameter>>(payload, Settings)) ?? [];

    /// <summary>
    /// Maps the concrete parameter records (SelectorParameter closed over every selector data
    /// record) and the selector data records to their short names and back.
    /// </summary>
    private sealed class ParameterTypesBinder : ISerializationBinder
    {
        private readonly Dictionary<string, Type> _typesByName;
        private readonly Dictionary<Type, string> _namesByType;

        public ParameterTypesBinder()
        {
            var selectorDataTypes = typeof(SelectorData).GetNestedTypes()
                .Where(t => !t.IsAbstract && typeof(SelectorData).IsAssignableFrom(t))
                .ToList();

            var parameterTypes = typeof(ActivityParameter).GetNestedTypes()
                .SelectMany(t => t.IsGenericTypeDefinition
                    ? selectorDataTypes.Select(d => t.MakeGenericType(d))
                    : [t])
                .Where(t => !t.IsAbstract && typeof(ActivityParameter).IsAssignableFrom(t));

            _namesByType = parameterTypes.Concat(selectorDataTypes).ToDictionary(t => t, GetShortName);
            _typesByName = _namesByType.ToDictionary(x => x.Value, x => x.Key);
        }

        public Type BindToType(string? assemblyName, string typeName)
            => _typesByName.TryGetValue(typeName, out var type)
                ? type
                : throw new JsonSerializationException($"Unknown activity parameter type '{typeName}'");

        public void BindToName(Type serializedType, out string? assemblyName, out string? typeName)
        {
            assemblyName = null;
            typeName = _namesByType.TryGetValue(serializedType, out var name)
                ? name
                : throw new JsonSerializationException($"Type '{serializedType}' is not an activity parameter type");
        }

        private static string GetShortName(Type type)
            => type.IsGenericType
                ? $"{type.Name[..type.Name.IndexOf('`')]}<{type.GenericTypeArguments[0].Name}>"
                : type.Name;
    }
}
