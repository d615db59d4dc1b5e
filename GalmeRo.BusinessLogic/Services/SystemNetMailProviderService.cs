/*
 * Sends one HTML email over SMTP. The host, port, SSL flag and credentials come from the given
 * mail settings, and the sender is the settings' username. The SmtpClient and the MailMessage are
 * created for each call and disposed when it ends.
 */
using System.Net;
using System.Net.Mail;

using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.BusinessLogic.Abstractions.Services;

using ProviderModels = GalmeRo.BusinessLogic.Abstractions.Models.MailProviders;

namespace GalmeRo.BusinessLogic.Services;

public class SystemNetMailProviderService : ISystemNetMailProviderService, IMailProviderService
{
	public async Task SendMailAsync(ProviderModels.MailSettings mailSettings, string subject, string body, string emailTo, CancellationToken cancellationToken = default)
	{
		using var mailClient = new SmtpClient(mailSettings.Host, mailSettings.Port);

		// With default credentials off, only the credentials set below, or none, are offered to
		// the server.
		mailClient.UseDefaultCredentials = false;

		// With anonymous authentication set, no credentials are attached at all.
		if (!mailSettings.AnonymousAuthentication)
		{
			CredentialCache credentials = new();
			// The credential is stored under this host, port and the "LOGIN" scheme, so the client
			// uses it only when it authenticates that way to this server.
			credentials.Add(mailSettings.Host, mailSettings.Port, "LOGIN", new NetworkCredential(mailSettings.Username, mailSettings.Password));
			mailClient.Credentials = credentials;
		}

		mailClient.DeliveryMethod = SmtpDeliveryMethod.Network;
		mailClient.EnableSsl = mailSettings.EnableSsl;

		// The username serves as the sender address, so it must parse as an email address or
		// MailMessage throws.
		using var mail = new MailMessage(mailSettings.Username, emailTo);
		mail.Subject = subject;
		mail.Body = body;
		mail.IsBodyHtml = true;
		// The cancellation token is handed on to the send, so the caller can abort it.
		await mailClient.SendMailAsync(mail, cancellationToken);
	}

	public Task<bool> CheckImapConnectionAsync(ProviderModels.MailSettings mailSettings, CancellationToken cancellationToken = default)
	{
		throw new NotImplementedException();
	}

	public Task<IEnumerable<ConfirmationPathModel>> GetConfirmationPathAsync(ProviderModels.MailSettings mailSettings, List<ConfirmationPathRequest> activityKeyList, CancellationToken cancellationToken = default)
	{
		throw new NotImplementedException();
	}

	public Task<IEnumerable<string>> GetFolderHierarchyAsync(ProviderModels.MailSettings mailSettings, CancellationToken cancellationToken = default)
	{
		throw new NotImplementedException();
	}

	public Task<Common.SerializationTypes.EmailMessageData> GetMailAsync(ProviderModels.MailSettings mailSettings, string mailFolderName, bool markAsRead, int period, List<Common.SerializationTypes.EmailMonitoringFilterParameter> filterParameters, CancellationToken cancellationToken = default)
	{
		throw new NotImplementedException();
	}
}
