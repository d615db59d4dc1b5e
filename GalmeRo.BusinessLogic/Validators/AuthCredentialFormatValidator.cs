/*
 * Checks that a JSON string describes credentials with a non-empty Login and Password, and reports
 * the names of missing properties through requiredParams.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.RpaParameters;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GalmeRo.BusinessLogic.Validators
{
    public static class AuthCredentialFormatValidator
    {
        public static bool IsValid(string jsonString, out List<string> requiredParams)
        {
            requiredParams = new List<string>();
            try
            {
                // A null or empty string skips deserialization, so both Login and Password are
                // reported; property names match regardless of case.
                AuthCredentialModel deserializedModel = string.IsNullOrEmpty(jsonString) 
                    ? null 
                    : JsonSerializer.Deserialize<AuthCredentialModel>(jsonString, 
                        new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

                if (deserializedModel == null || string.IsNullOrEmpty(deserializedModel.Login))
                {
                    requiredParams.Add(nameof(AuthCredentialModel.Login));
                }

                if (deserializedModel == null || string.IsNullOrEmpty(deserializedModel.Password))
                {
                    requiredParams.Add(nameof(AuthCredentialModel.Password));
                }

                return !requiredParams.Any();
            }
            catch (JsonException)
            {
                // Malformed JSON throws before anything is added, so the method returns false with
                // an empty requiredParams list.
                return false;
            }
        }
    }
}
