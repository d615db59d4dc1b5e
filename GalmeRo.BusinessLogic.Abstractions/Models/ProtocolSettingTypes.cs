/*
 * Maps a mail protocol to the SettingType keys that hold its connection settings. The constructor
 * picks host and port keys by protocol and throws for anything other than Exchange or Imap. Email,
 * user name, password and SSL keys stay on shared defaults unless separate credentials are
 * requested, in which case they switch to protocol-specific keys. AllSettingTypes then gathers all
 * seven keys in a fixed order.
 */
using System;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Models
{
    public class ProtocolSettingTypes
    {
        public ProtocolSettingTypes(MailProtocols protocol, bool useDifferentEmailCredentials)
        {
            this.Protocol = protocol;
            // Exchange resolves to the Smtp-prefixed keys; any protocol not listed stops
            // construction here.
            switch (protocol)
            {
                case MailProtocols.Exchange:
                    Host = SettingType.SmtpHost;
                    Port = SettingType.SmtpPort;
                    break;
                case MailProtocols.Imap:
                    Host = SettingType.ImapHost;
                    Port = SettingType.ImapPort;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(protocol), protocol, null);
            }

            // Returning early leaves the shared keys from the property initializers, so both
            // protocols then read one credential set.
            if (!useDifferentEmailCredentials) return;
            // No default branch is needed because the first switch already threw for other
            // protocols.
            switch (protocol)
            {
                case MailProtocols.Exchange:
                    Email = SettingType.SmtpEmail;
                    UserName = SettingType.SmtpEmailUsername;
                    Password = SettingType.SmtpEmailPassword;
                    UseSsl = SettingType.SmtpEnableSsl;
                    break;
                case MailProtocols.Imap:
                    Email = SettingType.ImapEmail;
                    UserName = SettingType.ImapEmailUsername;
                    Password = SettingType.ImapEmailPassword;
                    UseSsl = SettingType.ImapEnableSsl;
                    break;
            }
        }

        public MailProtocols Protocol { get; set; }
        public SettingType Host { get; set; }
        public SettingType Port { get; set; }
        public SettingType Email { get; set; } = SettingType.Email;
        public SettingType UserName { get; set; } = SettingType.EmailUsername;
        public SettingType Password { get; set; } = SettingType.EmailPassword;
        public SettingType UseSsl { get; set; } = SettingType.EnableSsl;
        /// <summary>
        /// Fixed regardless of protocol or credentials flag, so Imap also gets this Smtp-named key.
        /// </summary>
        public SettingType UseAnonymousAuthentication => SettingType.UseAnonymousSmtpAuthentication;

        /// <summary>
        /// A new array is built on each access, so later setter changes are reflected.
        /// </summary>
        public SettingType[] AllSettingTypes => new[]
        {
            this.Host,
            this.Port,
            this.Email,
            this.UserName,
            this.Password,
            this.UseSsl,
            this.UseAnonymousAuthentication
        };
    }
}
