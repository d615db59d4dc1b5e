/*
 * Defines the mail form models. It covers per-protocol server settings, the Office 365
 * credentials, and the shared access fields that the mail view models inherit.
 * MailProtocolSettingsModel adds protocol, host, port and the anonymous authentication flag to the
 * shared login, password, email and SSL fields. It converts to and from the
 * MailAccountSettingsProtocol entity, by a constructor in one direction and an explicit cast in
 * the other.
 */
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Common.ViewModels
{
    /// <summary>
    /// Модель настроек для протокола
    /// </summary>
    public class MailProtocolSettingsModel : MailAccessSettingsModel
    {
        /// <summary>
        /// Leaves Protocol at the enum's default value and every other property unset.
        /// </summary>
        public MailProtocolSettingsModel()
        {
        }

        /// <summary>
        /// MailAccountSettingsViewModel uses this constructor for its SMTP and IMAP defaults, so
        /// only Protocol is set.
        /// </summary>
        public MailProtocolSettingsModel(MailProtocols protocol)
        {
            Protocol = protocol;
        }

        /// <summary>
        /// Copies an entity into the form model. A null entity does not throw; it gives an object
        /// with all defaults, the same as the parameterless constructor.
        /// </summary>
        public MailProtocolSettingsModel(MailAccountSettingsProtocol protocol)
        {
            if (protocol != null)
            {
                Id = protocol.Id;
                Protocol = protocol.Protocol;
                Host = protocol.Host;
                Port = protocol.Port;
                EnableSsl = protocol.EnableSsl;
                AnonymousAuthentication = protocol.AnonymousAuthentication;
                Login = protocol.Login;
                Password = protocol.Password;
                Email = protocol.Email;
            }
        }

        /// <summary>
        /// Протокол
        /// </summary>
        public MailProtocols Protocol { get; set; }

        /// <summary>
        /// Хост
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Host")]
        public string Host { get; set; }

        /// <summary>
        /// Порт
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Port")]
        public int? Port { get; set; }

        /// <summary>
        /// Флаг использования анонимной авторизации
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "UseAnonymousAuthentication")]
        public bool AnonymousAuthentication { get; set; }

        /// <summary>
        /// Converts back to an entity, and a missing Port becomes 0 through GetValueOrDefault.
        /// protocolModel must not be null; MailAccountSettingsViewModel checks for null before it
        /// casts.
        /// </summary>
        public static explicit operator MailAccountSettingsProtocol(MailProtocolSettingsModel protocolModel)
        {
            return new MailAccountSettingsProtocol
            {
                Id = protocolModel.Id,
                Protocol = protocolModel.Protocol,
                Host = protocolModel.Host,
                Port = protocolModel.Port.GetValueOrDefault(),
                EnableSsl = protocolModel.EnableSsl,
                AnonymousAuthentication = protocolModel.AnonymousAuthentication,
                Login = protocolModel.Login,
                Password = protocolModel.Password,
                Email = protocolModel.Email
            };
        }
    }

    /// <summary>
    /// Office 365 values entered on the form; MailAccountSettingsViewModel hands them to
    /// ExtendedSettingsConverter when it builds the entity.
    /// </summary>
    public class Office365SettingsModel
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "Office365TenantId")]
        public string TenantId { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Office365ClientId")]
        public string ClientId { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Office365ClientSecret")]
        public string ClientSecret { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Office365UserObjectId")]
        public string UserObjectId { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Email")]
        public string Email { get; set; }
    }

    /// <summary>
    /// Base for the mail models: Id plus the login, password, email and SSL flag shared by
    /// account-level and per-protocol settings.
    /// </summary>
    public class MailAccessSettingsModel
    {
        public long Id { get; set; }

        /// <summary>
        /// Логин
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Login")]
        public string Login { get; set; }

        /// <summary>
        /// Пароль
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Password")]
        public string Password { get; set; }

        /// <summary>
        /// Почта
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Email")]
        public string Email { get; set; }

        /// <summary>
        /// Флаг использования SSL
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "EnableSsl")]
        public bool EnableSsl { get; set; }
    }
}
