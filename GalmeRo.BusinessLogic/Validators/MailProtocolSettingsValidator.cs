/*
 * Validates a mail protocol's settings dictionary. The ProtocolSettingTypes argument supplies the
 * SettingType keys for the host, port, email, username, password, anonymous flag and SSL flag. Six
 * rules are registered, each with a message that starts with the protocol name, such as
 * "{Protocol} port is not specified in the settings".
 */
using System.Collections.Generic;
using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.BusinessLogic.Abstractions.Validators;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Validators
{
    public class MailProtocolSettingsValidator : BaseValidator<Dictionary<SettingType, string>>
    {
        public MailProtocolSettingsValidator(ProtocolSettingTypes protocolSettingTypes)
        {
            string RuleMessage(string paramName) => $"{protocolSettingTypes.Protocol} {paramName} is not specified in the settings";

            AddRule(m => ValidateString(m, protocolSettingTypes.Host), RuleMessage("host"));
            AddRule(m => ValidatePort(m, protocolSettingTypes.Port), RuleMessage("port"));
            AddRule(m => ValidateString(m, protocolSettingTypes.Email), RuleMessage("email"));
            // Username and password are required only when the anonymous authentication flag is
            // absent or does not parse as true.
            AddRule(m => ValidateCredential(m, protocolSettingTypes.UserName, protocolSettingTypes.UseAnonymousAuthentication), RuleMessage("username"));
            AddRule(m => ValidateCredential(m, protocolSettingTypes.Password, protocolSettingTypes.UseAnonymousAuthentication), RuleMessage("password"));
            AddRule(m => ValidateBool(m, protocolSettingTypes.UseSsl), $"{protocolSettingTypes.Protocol} SSL usage flag is not specified in the settings");
        }

        private static bool ValidateString(Dictionary<SettingType, string> settings, SettingType settingType)
        {
            if (!settings.ContainsKey(settingType))
                return false;

            return !string.IsNullOrEmpty(settings[settingType]);
        }

        /// <summary>
        /// Serves both the username and the password key despite its parameter name. A flag value
        /// of "true" or "True" returns true at once, while "yes", "1" or a missing flag falls
        /// through to requiring a non-empty value.
        /// </summary>
        private static bool ValidateCredential(Dictionary<SettingType, string> settings, SettingType passwordSettingType, SettingType useAnonymousAuthenticationSettingType)
        {
            if (settings.TryGetValue(useAnonymousAuthenticationSettingType, out var useAnonymousAuthenticationString) && bool.TryParse(useAnonymousAuthenticationString, out var useAnonymousAuthentication) && useAnonymousAuthentication)
                return true;

            if (!settings.ContainsKey(passwordSettingType))
                return false;

            return !string.IsNullOrEmpty(settings[passwordSettingType]);
        }

        /// <summary>
        /// Any value that int.TryParse accepts passes, including "0" or "-1"; "25a" or a number
        /// beyond the int range fails.
        /// </summary>
        private static bool ValidatePort(Dictionary<SettingType, string> settings, SettingType settingType)
        {
            if (!settings.ContainsKey(settingType))
                return false;

            string portSetting = settings[settingType];
            return !string.IsNullOrEmpty(portSetting) && int.TryParse(portSetting, out _);
        }

        /// <summary>
        /// bool.TryParse accepts "true" or "false" in any letter case, even with surrounding
        /// whitespace; "1" fails.
        /// </summary>
        private static bool ValidateBool(Dictionary<SettingType, string> settings, SettingType settingType)
        {
            if (!settings.ContainsKey(settingType))
                return false;

            string boolParamString = settings[settingType];
            return !string.IsNullOrEmpty(boolParamString) && bool.TryParse(boolParamString, out _);
        }
    }
}
