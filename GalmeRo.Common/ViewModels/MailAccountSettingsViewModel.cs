/*
 * Backs the add and edit form for a mail account and converts it into a MailAccountSettings
 * entity. Login, password, email and SSL come from MailAccessSettingsModel. The separate SMTP and
 * IMAP settings and the Office 365 settings are nested models created with defaults. The explicit
 * cast gathers the protocol models into a list, maps the Office 365 flag to an authentication type
 * and wraps the Office 365 settings through ExtendedSettingsConverter.
 */
using System.Collections.Generic;

using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Extensions;
using MailAuthenticationTypes = GalmeRo.Workflows.Contracts.Models.Enums.MailAuthenticationTypes;

namespace GalmeRo.Common.ViewModels
{
    /// <summary>
    /// Модель представления для добавления/редактирования почтового аккаунта
    /// </summary>
    public sealed class MailAccountSettingsViewModel : MailAccessSettingsModel
    {
        /// <summary>
        /// Наименование
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Name")]
        public string Name { get; set; }

        /// <summary>
        /// When true, the cast sets AuthenticationType to Office365; otherwise it sets Default.
        /// </summary>
        public bool UseOffice365 { get; set; }

        /// <summary>
        /// Initialized to an empty instance, so it is non-null unless a caller assigns null.
        /// </summary>
        public Office365SettingsModel Office365Settings { get; set; } = new();

        [System.ComponentModel.DataAnnotations.Display(Name = "UseDifferentEmailCredentials")]
        public bool UseDifferentEmailCredentials { get; set; }

        /// <summary>
        /// Флаг использования отдельных настроек для SMTP
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "UseSmtpAdjustments")]
        public bool UseSmtpAdjustments { get; set; }

        /// <summary>
        /// Настройки для отправки писем через SMTP
        /// </summary>
        public MailProtocolSettingsModel SmtpAdjustments { get; set; } = new MailProtocolSettingsModel(MailProtocols.Smtp);

        /// <summary>
        /// Флаг использования отдельных настроек для IMAP
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "UseImapAdjustments")]
        public bool UseImapAdjustments { get; set; }

        /// <summary>
        /// Настройки для авторизации и получения писем через IMAP
        /// </summary>
        public MailProtocolSettingsModel ImapAdjustments { get; set; } = new MailProtocolSettingsModel(MailProtocols.Imap);

        /// <summary>
        /// Флаг по умолчанию
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "DefaultMailAccount")]
        public bool IsDefault { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "AccessGroup")]
        public long? AccessGroupId { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Description")]
        public string Description { get; set; }

        /// <summary>
        /// Builds the entity from the form. Each non-null protocol model is converted by its own
        /// explicit cast and added SMTP first, then IMAP. A model left with its default
        /// initializers therefore yields two protocols.
        /// </summary>
        public static explicit operator MailAccountSettings(MailAccountSettingsViewModel model)
        {
            var protocols = new List<MailAccountSettingsProtocol>();
            // A null SmtpAdjustments is simply left out; with both adjustments null, Protocols is
            // an empty list.
            if (model.SmtpAdjustments != null)
            {
                protocols.Add((MailAccountSettingsProtocol)model.SmtpAdjustments);
            }

            if (model.ImapAdjustments != null)
            {
                protocols.Add((MailAccountSettingsProtocol)model.ImapAdjustments);
            }

            // AuthenticationType depends only on UseOffice365, while Office365Settings is always
            // passed to the converter, whatever that flag says.
            return new MailAccountSettings
            {
                Id = model.Id,
                Name = model.Name,
                Login = model.Login,
                Password = model.Password,
                Email = model.Email,
                EnableSsl = model.EnableSsl,
                AuthenticationType = model.UseOffice365 ? MailAuthenticationTypes.Office365 : MailAuthenticationTypes.Default,
                AccessGroupId = model.AccessGroupId,
                IsDefault = model.IsDefault,
                Description = model.Description,
                Protocols = protocols,
                ExtendedSettings = ExtendedSettingsConverter.ToExtendedSettingsWrapper(model.Office365Settings)
            };
        }
    }
}
