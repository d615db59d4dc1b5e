using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Common.Models;

/// <summary>
/// A directory setting as read for the settings form. DecryptionException is set, and Setting keeps
/// its stored value, when the value could not be decrypted.
/// </summary>
public record ActiveDirectorySettingValue(Setting Setting, Exception? DecryptionException);
