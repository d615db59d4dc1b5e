using System.Security.Cryptography;
using EVVIVIO.Utilities.QLicenseCore;

namespace GalmeRo.BusinessLogic.Abstractions.Models.RobotLicenses;

/// <summary>
///     Архивная копия файла лицензий
/// </summary>

public class RobotLicenseModel
{
    public int Id { get; set; }
    /// <summary>
    ///     Наименование
    /// </summary>
    
    public string? Name { get; set; }
    /// <summary>
    ///     Файл лицензий
    /// </summary>
    
    public string? LicenseFile { get; set; }
    /// <summary>
    ///     UID лицензионного ключа, основная информация для логирования
    /// </summary>
    
    public string? LicenseUid { get; set; }
    /// <summary>
    ///     Дата начала действия лицензии
    /// </summary>
    
    public DateTime ExpirationDateStart { get; set; }
    /// <summary>
    ///     Дата окончания действия лицензии
    /// </summary>
    
    public DateTime ExpirationDateEnd { get; set; }
    /// <summary>
    ///     Хэш MD5
    /// </summary>
    
    public string? LicenseHash { get; set; }
    /// <summary>
    ///     Тип лицензии
    /// </summary>
    
    public EVVIVIO.Utilities.QLicenseCore.LicenseTypes LicenseType { get; set; }
    /// <summary>
    ///     Статус лицензии
    /// </summary>
    
    public LicenseStatus LicenseStatus { get; set; }
    /// <summary>
    ///     Идентификатор группы доступа
    /// </summary>
    
    public long? AccessGroupId { get; set; }

    /// <summary>
    /// Falls back to the licence UID when Name is null or empty, so the result is null only if both
    /// are missing.
    /// </summary>
    public string LicenseName => string.IsNullOrEmpty(Name) ? LicenseUid! : Name!;

    public RobotLicenseModel()
    {
    }

    public RobotLicenseModel(LicenseInfo licenseInfo, string licenseBase64String)
    {
        LicenseFile = licenseBase64String;
        LicenseUid = licenseInfo.Entity.ID;
        // SpecifyKind only relabels the dates as UTC without shifting them, so the source dates
        // must already be in UTC.
        ExpirationDateStart = DateTime.SpecifyKind(licenseInfo.Entity.StartDate, DateTimeKind.Utc);
        ExpirationDateEnd = DateTime.SpecifyKind(licenseInfo.Entity.StopDate, DateTimeKind.Utc);
        // The hash is taken over the decoded bytes, not the Base64 text; input that is not valid
        // Base64 throws FormatException here.
        LicenseHash = Convert.ToBase64String(new MD5CryptoServiceProvider().ComputeHash(Convert.FromBase64String(licenseBase64String)));
        LicenseType = licenseInfo.Entity.LicenseType;
        LicenseStatus = licenseInfo.Status;
    }

    /// <summary>
    /// Only the display name and access group change; licence contents, dates and status stay as
    /// read from the file.
    /// </summary>
    public void Update(string licenseName, long? accessGroupId)
    {
        Name = licenseName;
        AccessGroupId = accessGroupId;
    }
}
