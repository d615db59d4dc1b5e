namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// Extra settings stored as one JSON column (e.g. MailAccountSettings.ExtendedSettings): a
/// "Settings" array of Name/Value pairs.
/// </summary>
public class ExtendedSettings
{
    public List<ExtendedSetting> Settings { get; set; } = [];
}

public class ExtendedSetting
{
    public string Name { get; set; }

    public string? Value { get; set; }
}
