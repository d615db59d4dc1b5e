using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Interfaces;
using GalmeRo.Workflows.Contracts.Models.Enums;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// A mail account. Host and port live in one MailAccountSettingsProtocol row per protocol;
/// ExtendedSettings holds the cloud sign-in values (a JSON document in the table).
/// </summary>
[Permission(
    PermissionEnum.AdminMailAccountRead,
    PermissionEnum.AdminMailAccountCreate,
    PermissionEnum.AdminMailAccountUpdate,
    PermissionEnum.AdminMailAccountDelete)]
public class MailAccountSettings : IEntity, IRestrictedEntity, IAuditableEntity
{
    [Key]
    public long Id { get; set; }

    [MaxLength(100)]
    public string? Name { get; set; }

    public string? Description { get; set; }

    public string? Login { get; set; }

    public string? Password { get; set; }

    public string? Email { get; set; }

    public bool EnableSsl { get; set; }

    public MailAuthenticationTypes AuthenticationType { get; set; }

    public ExtendedSettings? ExtendedSettings { get; set; }

    public bool IsDefault { get; set; }

    public List<MailAccountSettingsProtocol>? Protocols { get; set; }

    public long? AccessGroupId { get; set; }
    public AccessGroup? AccessGroup { get; set; }

    public DateTime CreatedOn { get; set; }
    public string? CreatedBy { get; set; }
    public DateTime? ModifiedOn { get; set; }
    public string? ModifiedBy { get; set; }

    /// <summary>
    /// Not stored: the table has no column for these, so they hold only what a caller sets.
    /// </summary>
    [NotMapped]
    public bool UseDifferentEmailCredentials { get; set; }

    [NotMapped]
    public string? ReplyAddress { get; set; }

    [NotMapped]
    public string? SmtpServer { get; set; }

    [NotMapped]
    public bool SmtpLoginAsEmail { get; set; }

    [NotMapped]
    public bool SmtpEnableSsl { get; set; }

    [NotMapped]
    public bool UseDefaultCredentials { get; set; }

    /// <summary>
    /// The protocol row of the given kind, or null when the account has none or Protocols is not
    /// loaded.
    /// </summary>
    public MailAccountSettingsProtocol? this[MailProtocols protocol]
        => Protocols?.FirstOrDefault(p => p.Protocol == protocol);

    /// <summary>
    /// Copies the editable fields from the given account. Protocol rows are matched by kind:
    /// a matching row is overwritten, a new kind is added. IsDefault is left as stored.
    /// </summary>
    public void Update(MailAccountSettings settings)
    {
        Name = settings.Name;
        Description = settings.Description;
        Login = settings.Login;
        Password = settings.Password;
        Email = settings.Email;
        EnableSsl = settings.EnableSsl;
        AuthenticationType = settings.AuthenticationType;
        ExtendedSettings = settings.ExtendedSettings;
        AccessGroupId = settings.AccessGroupId;

        if (settings.Protocols == null)
            return;

        Protocols ??= [];
        foreach (var protocol in settings.Protocols)
        {
            var saved = this[protocol.Protocol];
            if (saved == null)
            {
                protocol.MailAccountSettingsId = Id;
                Protocols.Add(protocol);
                continue;
            }

            saved.Host = protocol.Host;
            saved.Port = protocol.Port;
            saved.EnableSsl = protocol.EnableSsl;
            saved.AnonymousAuthentication = protocol.AnonymousAuthentication;
            saved.Login = protocol.Login;
            saved.Password = protocol.Password;
            saved.Email = protocol.Email;
        }
    }

    public void Update(bool isDefault)
    {
        IsDefault = isDefault;
    }

    /// <summary>
    /// The encrypted values of this account: its password, each protocol password and the
    /// "ClientSecret" extended setting, skipping empty ones. Each secret writes back into this
    /// account, so the account is what gets saved.
    /// </summary>
    public IEnumerable<ISecretEntity> GetSecrets()
    {
        if (!string.IsNullOrEmpty(Password))
            yield return new MailAccountSecretWrapper(this, () => Password, value => Password = value);

        foreach (var protocol in Protocols ?? [])
        {
            if (!string.IsNullOrEmpty(protocol.Password))
                yield return new MailAccountSecretWrapper(this, () => protocol.Password, value => protocol.Password = value);
        }

        var clientSecret = ExtendedSettings?.Settings?.FirstOrDefault(s => s.Name == "ClientSecret");
        if (!string.IsNullOrEmpty(clientSecret?.Value))
            yield return new MailAccountSecretWrapper(this, () => clientSecret.Value, value => clientSecret.Value = value);
    }
}

/// <summary>
/// A secret stored inside a mail account; MailAccount is the entity to save after a change.
/// </summary>
public interface IMailAccountSecretWrapper : ISecretEntity
{
    MailAccountSettings MailAccount { get; }
}

internal sealed class MailAccountSecretWrapper(
    MailAccountSettings mailAccount,
    Func<string?> getValue,
    Action<string> setValue) : IMailAccountSecretWrapper
{
    public MailAccountSettings MailAccount => mailAccount;

    public long Id => mailAccount.Id;

    public string SecretKey => mailAccount.Name;

    public string EncryptedValue => getValue();

    public bool IsDeleted => false;

    public void UpdateEncryptedValue(string encryptedValue) => setValue(encryptedValue);
}
