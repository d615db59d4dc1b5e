/*
 * Holds the Active Directory, LDAP and Kerberos settings for editing. They are loaded from a map
 * keyed by setting type, either to raw strings or to setting values that may carry a decryption
 * failure, and ToDictionary writes them back as a string map. Both loading constructors convert
 * each stored string to the property's type with Convert.ChangeType, so a missing key yields the
 * type default (false or null). ToDictionary emits a key for every property, so saving after
 * loading also writes keys that were absent, using those defaults.
 */
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.Enums;
using System.ComponentModel.DataAnnotations;

namespace GalmeRo.Common.ViewModels;

public sealed class ActiveDirectorySettingsViewModel
{
    /// <summary>
    /// Leaves every flag false and every string null.
    /// </summary>
    public ActiveDirectorySettingsViewModel()
    {
    }

    /// <summary>
    /// Converts raw strings. Boolean.Parse ignores case, so "true" and "True" both read as true. A
    /// value such as "yes" throws FormatException instead of falling back to false.
    /// </summary>
    public ActiveDirectorySettingsViewModel(Dictionary<SettingType, string> settings)
    {
        ActiveDirectoryEnabled = GetSettingsValue<bool>(settings, SettingType.ActiveDirectoryEnabled);
        RequireFullAdUserName = GetSettingsValue<bool>(settings, SettingType.RequireFullAdUserName);
        TurnOffAdUserLockoutProtection = GetSettingsValue<bool>(settings, SettingType.TurnOffAdUserLockoutProtection);
        LdapEnabled = GetSettingsValue<bool>(settings, SettingType.LdapEnabled);
        UseAdGlobalCatalog = GetSettingsValue<bool>(settings, SettingType.UseAdGlobalCatalog);

        LdapController = GetSettingsValue<string>(settings, SettingType.LdapController);
        LdapPort = GetSettingsValue<string>(settings, SettingType.LdapPort);
        LdapSslEnabled = GetSettingsValue<bool>(settings, SettingType.LdapSslEnabled);
        LdapBindingId = GetSettingsValue<string>(settings, SettingType.LdapBindingId);
        LdapBindingSecret = GetSettingsValue<string>(settings, SettingType.LdapBindingSecret);
        LdapDomain = GetSettingsValue<string>(settings, SettingType.LdapDomain);
        KerberosEnabled = GetSettingsValue<bool>(settings, SettingType.KerberosEnabled);
        KerberosKeytabPath = GetSettingsValue<string>(settings, SettingType.KerberosKeytabPath);
    }

    /// <summary>
    /// Converts decrypted values. A missing key or a value whose decryption failed gives the
    /// default, so an unreadable binding secret reads as null and an unreadable flag as false.
    /// </summary>
    public ActiveDirectorySettingsViewModel(Dictionary<SettingType, ActiveDirectorySettingValue> settings)
    {
        ActiveDirectoryEnabled = GetSettingsValueOrDefault<bool>(settings, SettingType.ActiveDirectoryEnabled);
        RequireFullAdUserName = GetSettingsValueOrDefault<bool>(settings, SettingType.RequireFullAdUserName);
        TurnOffAdUserLockoutProtection = GetSettingsValueOrDefault<bool>(settings, SettingType.TurnOffAdUserLockoutProtection);
        LdapEnabled = GetSettingsValueOrDefault<bool>(settings, SettingType.LdapEnabled);
        UseAdGlobalCatalog = GetSettingsValueOrDefault<bool>(settings, SettingType.UseAdGlobalCatalog);

        LdapController = GetSettingsValueOrDefault<string>(settings, SettingType.LdapController);
        LdapPort = GetSettingsValueOrDefault<string>(settings, SettingType.LdapPort);
        LdapSslEnabled = GetSettingsValueOrDefault<bool>(settings, SettingType.LdapSslEnabled);
        LdapBindingId = GetSettingsValueOrDefault<string>(settings, SettingType.LdapBindingId);
        LdapBindingSecret = GetSettingsValueOrDefault<string>(settings, SettingType.LdapBindingSecret);
        LdapDomain = GetSettingsValueOrDefault<string>(settings, SettingType.LdapDomain);
        KerberosEnabled = GetSettingsValueOrDefault<bool>(settings, SettingType.KerberosEnabled);
        KerberosKeytabPath = GetSettingsValueOrDefault<string>(settings, SettingType.KerberosKeytabPath);
    }

    /// <summary>
    /// Some flags are written lowercase ("true") and others keep .NET casing ("True"). Both forms
    /// read back through GetSettingsValue because the bool parse ignores case. Null strings are
    /// stored as null values.
    /// </summary>
    public Dictionary<SettingType, string> ToDictionary()
    {
        return new Dictionary<SettingType, string>()
        {
            {SettingType.ActiveDirectoryEnabled, ActiveDirectoryEnabled.ToString().ToLower() },
            {SettingType.RequireFullAdUserName, RequireFullAdUserName.ToString() },
            {SettingType.TurnOffAdUserLockoutProtection, TurnOffAdUserLockoutProtection.ToString().ToLower() },
            {SettingType.LdapEnabled, LdapEnabled.ToString().ToLower() },
            {SettingType.UseAdGlobalCatalog, UseAdGlobalCatalog.ToString() },
            {SettingType.LdapController, LdapController },
            {SettingType.LdapPort, LdapPort },
            {SettingType.LdapSslEnabled, LdapSslEnabled.ToString() },
            {SettingType.LdapBindingId, LdapBindingId },
            {SettingType.LdapBindingSecret, LdapBindingSecret },
            {SettingType.LdapDomain, LdapDomain },
            {SettingType.KerberosEnabled, KerberosEnabled.ToString() },
            {SettingType.KerberosKeytabPath, KerberosKeytabPath?.ToString() }
        };
    }

    [Display(Name = nameof(ActiveDirectoryEnabled))]
    public bool ActiveDirectoryEnabled { get; set; }

    [Display(Name = nameof(RequireFullAdUserName))]
    public bool RequireFullAdUserName { get; set; }

    [Display(Name = nameof(TurnOffAdUserLockoutProtection))]
    public bool TurnOffAdUserLockoutProtection { get; set; }

    [Display(Name = nameof(LdapEnabled))]
    public bool LdapEnabled { get; set; }

    [Display(Name = nameof(UseAdGlobalCatalog))]
    public bool UseAdGlobalCatalog { get; set; }

    [Display(Name = nameof(LdapController))]
    public string LdapController { get; set; }

    [Display(Name = nameof(LdapPort))]
    public string LdapPort { get; set; }

    [Display(Name = nameof(LdapSslEnabled))]
    public bool LdapSslEnabled { get; set; }

    [Display(Name = nameof(LdapBindingId))]
    public string LdapBindingId { get; set; }

    [Display(Name = nameof(LdapBindingSecret))]
    public string LdapBindingSecret { get; set; }

    [Display(Name = nameof(LdapDomain))]
    public string LdapDomain { get; set; }

    [Display(Name = nameof(KerberosEnabled))]
    public bool KerberosEnabled { get; set; }

    [Display(Name = nameof(KerberosKeytabPath))]
    public string KerberosKeytabPath { get; set; }

    /// <summary>
    /// Returns default(T) when the key is absent. Otherwise it converts the string, for example T =
    /// bool and "False" give false.
    /// </summary>
    private static T GetSettingsValue<T>(Dictionary<SettingType, string> settings, SettingType settingType)
    {
        if (settings.TryGetValue(settingType, out string value))
        {
            // Unwraps a Nullable<T> such as bool? to bool, because Convert.ChangeType cannot
            // target the nullable type itself.
            Type dataType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(value, dataType);
        }
        return default;
    }

    /// <summary>
    /// Checks in order for a missing key, then a decryption failure, and only then converts
    /// Setting.Value. It uses the same Nullable unwrapping as GetSettingsValue.
    /// </summary>
    private static T GetSettingsValueOrDefault<T>(Dictionary<SettingType, ActiveDirectorySettingValue> settings, SettingType settingType)
    {
        if (!settings.TryGetValue(settingType, out ActiveDirectorySettingValue settingValue))
        {
            return default;
        }
        // A value that failed decryption is treated like an absent one.
        if (settingValue.DecryptionException != null)
        {
            return default;
        }


        Type dataType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        return (T)Convert.ChangeType(settingValue.Setting.Value, dataType);
    }
    
}
