/*
 * Turns a filter object into a value that can be placed in a URL query. The object is serialized
 * to camelCase JSON with default-valued members left out, compressed with ToZipBytes,
 * Base64-encoded with the trailing '=' padding removed, and then URL-encoded.
 */
using GalmeRo.Common.Extensions;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GalmeRo.Common.Helpers;

internal static class SerializeHelper
{
    /// <summary>
    /// SerializeForUiFilters.
    /// </summary>
    /// <param name="filtersList">filtersList.</param>
    /// <returns>Return Serialize.</returns>
    public static string SerializeForUiFilters(object filtersList)
    {
        string filtersSerializeStr = Convert.ToBase64String(
            JsonSerializer.Serialize(filtersList,
                new JsonSerializerOptions
                {
                    PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingDefault
                }
            ).ToZipBytes()).TrimEnd('=');
         
        // Base64 text can contain '+' and '/', so it is escaped here to survive as a query
        // parameter.
        filtersSerializeStr = System.Text.Encodings.Web.UrlEncoder.Default.Encode(filtersSerializeStr);

        return filtersSerializeStr;
    }
}
