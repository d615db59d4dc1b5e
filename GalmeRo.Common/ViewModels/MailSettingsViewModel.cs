namespace GalmeRo.Common.ViewModels
{
    /// <summary>
    /// Модель настроек почты
    /// </summary>
    public sealed class MailSettingsViewModel : MailAccessSettingsModel
    {
        /// <summary>
        /// Created empty so a form without these fields still has an object to bind to.
        /// </summary>
        public Office365SettingsModel Office365Settings { get; set; } = new();

        /// <summary>
        /// The SMTP and IMAP settings below start null, unlike those in the account form.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "UseDifferentEmailCredentials")]
        public bool UseDifferentEmailCredentials { get; set; }


        /// <summary>
        /// Флаг использования отдельных настроек для SMTP
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "UseSmtpAdjustments")]
        public bool UseSmtpAdjustments { get; set; }

        /// <summary>
        /// Флаг использования отдельных настроек для IMAP
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "UseImapAdjustments")]
        public bool UseImapAdjustments { get; set; }

        /// <summary>
        /// Настройки для отправки писем через SMTP
        /// </summary>
        public MailProtocolSettingsModel SmtpAdjustments { get; set; }

        /// <summary>
        /// Настройки для авторизации и получения писем через IMAP
        /// </summary>
        public MailProtocolSettingsModel ImapAdjustments { get; set; }
    }
}
