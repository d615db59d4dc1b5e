/*
 * Supplies the OpenID login provider name. Reads the OAuth endpoint and client settings into a
 * dictionary keyed by the full configuration path, such as "OAuth:ClientId".
 */
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;

namespace GalmeRo.Common.Constants;

// ReSharper disable once InconsistentNaming
public class OpenIdAuthenticationDefaults
{
    public const string LoginProviderName = "OpenID";

    public static Dictionary<string, string> GetConfigurationOptions(IConfiguration configuration)
    {
        Dictionary<string, string> settings = [];
        string[] keysToExtract = 
        [
            "OAuth:AuthorizationEndpoint",
            "OAuth:TokenEndpoint",
            "OAuth:UserInfoEndpoint",
            "OAuth:ClientId",
            "OAuth:ClientSecret"
        ];

        foreach (string key in keysToExtract)
        {
            // A key missing from configuration gives null, and that null is still added. The
            // result therefore always holds all five keys.
            string value = configuration.GetValue<string>(key);
            settings.Add(key, value);
        }

        return settings;
    }
}
