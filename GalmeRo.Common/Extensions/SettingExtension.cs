using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.Extensions;

using System.Collections.Generic;
using Models.Entities;

/// <summary>
/// Setting entity extension methods
/// </summary>
public static class SettingExtension
{
    /// <summary>
    /// Returns setting value of given type or default type value
    /// </summary>
    /// <typeparam name="T">Setting value type</typeparam>
    /// <param name="settingType">Setting type</param>
    /// <param name="settings">Setting dictionary</param>
    /// <returns><typeparamref name="T"/> value of setting or default value</returns>
    public static T GetValue<T>(this SettingType settingType, Dictionary<SettingType, string> settings)
    {
        // A missing key gives default(T), which is null for reference and nullable types and zero
        // for value types.
        if (!settings.TryGetValue(settingType, out var setting))
        {
            return default;
        }

        // Nullable targets are converted through their underlying type, since ChangeType cannot
        // target Nullable.
        var ttype = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        // Unlike the string overload, an empty value is not caught here. For numeric types it
        // throws FormatException.
        return (T)Convert.ChangeType(setting, ttype);
    }

    /// <summary>
    /// Returns setting value of given type or default type value
    /// </summary>
    /// <typeparam name="T">Setting value type</typeparam>
    /// <param name="settingType">Setting type</param>
    /// <param name="setting">Setting value</param>
    /// <returns><typeparamref name="T"/> value of setting or default value</returns>
    public static T GetValue<T>(this SettingType settingType, string setting)
    {
        // Null or empty values give default(T) without attempting a conversion.
        if (string.IsNullOrEmpty(setting))
        {
            return default;
        }

        var ttype = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        // A non-empty value that does not parse throws. It is not replaced by the default.
        return (T)Convert.ChangeType(setting, ttype);
    }
    
    /// <summary>
    /// Converts setting value to int
    /// </summary>
    /// <param name="setting">Setting entity</param>
    /// <returns>Int value of setting entity</returns>
    public static int ToInt(this Setting setting)
    {
        // Both a null setting and a non-numeric value give 0.
        if (setting is null)
        {
            return 0;
        }

        if (!setting.Value.IsNumeric())
        {
            return 0;
        }

        // IsNumeric allows surrounding whitespace and any Unicode number character, and does not
        // check range. So values such as "99999999999" or non-ASCII digits can still throw here.
        return int.Parse(setting.Value);
    }

    /// <summary>
    /// Returns the Category attribute of the setting type (e.g. "Email", "ActiveDirectory"), or
    /// null when the member has none.
    /// </summary>
    public static string? GetSettingsCategory(this SettingType settingType)
    {
        return System.Reflection.CustomAttributeExtensions
            .GetCustomAttribute<System.ComponentModel.CategoryAttribute>(typeof(SettingType).GetField(settingType.ToString())!)
            ?.Category;
    }
}
