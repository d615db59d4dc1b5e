/*
 * Active Directory settings: two bool checks, one Setting by SettingType, all values as a
 * SettingType-keyed dictionary, and an update from a view model that returns a string.
 */
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface IActiveDirectorySettingsService
{
	Task<bool> IsADEnabled();
	Task<bool> IsKerberosEnabled();
	Task<Setting> GetByTypeAsync(SettingType settingType);
	Task<Dictionary<SettingType, ActiveDirectorySettingValue>> GetSettingsDictAsync();
	Task<string> UpdateAsync(ActiveDirectorySettingsViewModel adSettings);
}
