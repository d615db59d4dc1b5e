/*
 * Five positions. The converter writes names such as "Left" to JSON instead of numbers.
 */
using System.Text.Json.Serialization;

namespace GalmeRo.IDP.Core.SerializationTypes;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum IdpPortPosition
{
    Left,
    Right,
    Top,
    Bottom,
    Center
}
