/*
 * Compares settings by value through a normalized JSON form, so the order of settings and
 * blank-named entries do not affect equality. The same normalization produces audit JSON, with
 * secret values masked. Instance plugs the equality, hash and deep-copy snapshot into Entity
 * Framework change tracking.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Common.Comparers
{
	public static class ExtendedSettingsComparer
	{
		public static readonly ValueComparer<ExtendedSettings> Instance = new(
			(left, right) => NormalizeToJson(left, maskSecrets: false) == NormalizeToJson(right, maskSecrets: false),
			value => NormalizeToJson(value, maskSecrets: false).GetHashCode(StringComparison.Ordinal),
			value => Snapshot(value));

		private static readonly JsonSerializerOptions JsonOptions = new()
		{
			WriteIndented = false
		};

		public static bool AreEquivalent(ExtendedSettings left, ExtendedSettings right)
		{
			return Instance.Equals(left, right);
		}

		public static string ToAuditJson(ExtendedSettings extendedSettings)
		{
			return NormalizeToJson(extendedSettings, maskSecrets: true);
		}

		private static string NormalizeToJson(ExtendedSettings extendedSettings, bool maskSecrets)
		{
			// A null object or list becomes an empty array, and null values become empty strings.
			// For example, [{b,"1"},{A,null}] becomes
			// [{"Name":"A","Value":""},{"Name":"b","Value":"1"}]. Names are sorted ignoring case
			// but keep their casing in the output.
			var normalized = (extendedSettings?.Settings ?? [])
				.Where(setting => !string.IsNullOrWhiteSpace(setting?.Name))
				.OrderBy(setting => setting.Name, StringComparer.OrdinalIgnoreCase)
				.Select(setting => new
				{
					Name = setting.Name,
					Value = maskSecrets && IsSecretSettingName(setting.Name) ? string.Empty : setting.Value ?? string.Empty
				})
				.ToList();

			return JsonSerializer.Serialize(normalized, JsonOptions);
		}

		private static bool IsSecretSettingName(string name)
		{
			return string.Equals(name, "Password", StringComparison.OrdinalIgnoreCase)
				|| string.Equals(name, "ClientSecret", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Copies each setting into a new list, so later edits to the source do not change the
		/// snapshot.
		/// </summary>
		private static ExtendedSettings Snapshot(ExtendedSettings source)
		{
			if (source == null)
			{
				return null;
			}

			return new ExtendedSettings
			{
				Settings = source.Settings?
					.Select(setting => new ExtendedSetting
					{
						Name = setting.Name,
						Value = setting.Value
					})
					.ToList() ?? []
			};
		}
	}
}
