namespace GalmeRo.Common.Extensions;

using Models.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

/// <summary>
/// Extension methods for converting public instance properties
/// to and from ExtendedSetting and ExtendedSettings types.
/// </summary>
public static class ExtendedSettingsConverter
{
    /// <summary>
    /// Converts public instance properties to a list of ExtendedSetting.
    /// </summary>
    /// <typeparam name="T">The type containing the properties to convert.</typeparam>
    /// <param name="source">The source object.</param>
    /// <returns>A list of ExtendedSetting containing the converted values.</returns>
    public static List<ExtendedSetting> ToExtendedSettings<T>(T source) where T : class
    {
        // A null source gives an empty list, not null.
        if (source == null)
        {
            return new List<ExtendedSetting>();
        }

        var extendedSettings = new List<ExtendedSetting>();
        // Properties come from the static type T, not the runtime type, so properties that exist
        // only on a subclass are skipped.
        var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);

        foreach (var property in properties)
        {
            var value = property.GetValue(source);

            // Every public property is written, including read-only ones. FromExtendedSettings
            // skips those when reading back.
            extendedSettings.Add(new ExtendedSetting
            {
                Name = property.Name,
                Value = ConvertToString(value)
            });
        }

        return extendedSettings;
    }

    /// <summary>
    /// Converts a list of ExtendedSetting back to writable public instance properties.
    /// </summary>
    /// <typeparam name="T">The type to create instance of and set properties on.</typeparam>
    /// <param name="settings">The ExtendedSetting list containing property values.</param>
    /// <returns>A new instance of T with properties set from ExtendedSetting values.</returns>
    public static T? FromExtendedSettings<T>(List<ExtendedSetting>? settings) where T : class, new()
    {
        // An instance is always returned, with default property values when there are no settings.
        var result = new T();

        if (settings == null || !settings.Any())
        {
            return result;
        }

        var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanWrite)
            .ToList();
        
        foreach (var property in properties)
        {
            // The first setting with a matching name wins, and the name comparison is
            // case-sensitive, so duplicates after the first are ignored.
            var setting = settings.FirstOrDefault(s => s.Name == property.Name);
            if (setting != null)
            {
                // A value that cannot be set leaves that property at its default, and the
                // remaining properties are still restored.
                try
                {
                    // A null Value takes the same path as an empty one and gives the type default.
                    var convertedValue = ConvertFromString(setting.Value, property.PropertyType);
                    property.SetValue(result, convertedValue);
                }
                catch (Exception)
                {
                    // If conversion fails, skip this property
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Converts public instance properties to ExtendedSettings wrapper.
    /// </summary>
    /// <typeparam name="T">The type containing the properties to convert.</typeparam>
    /// <param name="source">The source object.</param>
    /// <returns>An ExtendedSettings wrapper containing the converted ExtendedSetting list, or null if there is nothing to convert.</returns>
    public static ExtendedSettings? ToExtendedSettingsWrapper<T>(T source) where T : class
    {
        if (source == null)
        {
            return null;
        }

        var settingsList = ToExtendedSettings(source);
        if (!settingsList.Any())
        {
            return null;
        }

        return new ExtendedSettings
        {
            Settings = settingsList
        };
    }

    /// <summary>
    /// Converts ExtendedSettings wrapper back to writable public instance properties.
    /// </summary>
    /// <typeparam name="T">The type to create instance of and set properties on.</typeparam>
    /// <param name="extendedSettings">The ExtendedSettings wrapper.</param>
    /// <returns>A new instance of T with properties set from ExtendedSetting values.</returns>
    public static T? FromExtendedSettingsWrapper<T>(ExtendedSettings? extendedSettings) where T : class, new()
    {
        return FromExtendedSettings<T>(extendedSettings?.Settings);
    }

    private static string ConvertToString(object? value)
    {
        if (value == null)
        {
            // Null is stored as an empty string, and reading back turns it into the type default,
            // so null and default cannot be told apart for value types.
            return "";
        }

        return value switch
        {
            bool b => b.ToString().ToLower(),
            _ => value.ToString() ?? ""
        };
    }

    private static object? ConvertFromString(string value, Type targetType)
    {
        // An empty string gives null for reference and nullable types and zero or false for value
        // types.
        if (string.IsNullOrEmpty(value))
        {
            return GetDefaultValue(targetType);
        }
        
        var underlyingType = Nullable.GetUnderlyingType(targetType);
        if (underlyingType != null)
        {
            // For nullable targets a whitespace-only value means null.
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }
            targetType = underlyingType;
        }

        if (targetType == typeof(bool))
        {
            if (bool.TryParse(value, out var boolResult))
            {
                return boolResult;
            }
            // Unparseable text for a bool becomes false rather than an error.
            return false;
        }

        try
        {
            // ChangeType uses the current culture, so numbers with decimals can read differently
            // on machines with other cultures. Enums and Guid are not IConvertible targets, so
            // they fall to the default.
            return Convert.ChangeType(value, targetType);
        }
        catch
        {
            return GetDefaultValue(targetType);
        }
    }

    /// <summary>
    /// Reference types give null; value types give their zero-initialised instance.
    /// </summary>
    private static object? GetDefaultValue(Type type)
    {
        if (!type.IsValueType)
        {
            return null;
        }
        return Activator.CreateInstance(type);
    }
}
