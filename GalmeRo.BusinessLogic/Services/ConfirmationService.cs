/*
 * Sends an email whose answer options are mailto links back to a bot mail account, and collects
 * the replies to such emails. SendConfirmationRequestAsync looks up the account and turns each
 * answer into a link. Each link's subject carries a JSON object with the activity key and the
 * answer's key, and the HTML body goes to the notification service. GetConfirmationResponsesAsync
 * loads the distinct mail accounts named by the requests and lets the mail service read the chosen
 * paths from them.
 */
using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.BusinessLogic.Abstractions.Services;
using System.Linq;

namespace GalmeRo.BusinessLogic.Services
{
    public class ConfirmationService : IConfirmationService
    {
        private readonly IMasterMailService _mailService;
        private readonly IMailAccountsService _mailAccountsService;
        private readonly IUserNotificationService _userNotificationService;

        public ConfirmationService(IMasterMailService mailingService, IMailAccountsService mailAccountsService,
            IUserNotificationService userNotificationService)
        {
            _mailService = mailingService;
            _mailAccountsService = mailAccountsService;
            _userNotificationService = userNotificationService;
        }

        public async Task SendConfirmationRequestAsync(long mailAccountId, string recipientEmail,
            string activityUniqKey, string question, string subject, Dictionary<string, string> answers,
            CancellationToken cancellationToken = default)
        {
            // The account's address becomes the reply target of every link, and the account itself
            // is passed on as the sender.
            var mailAccount = await _mailAccountsService.GetByIdAsync(mailAccountId);
            var botMail = mailAccount.Email;
            var mail = $"mailto:{botMail}?subject=";
            var jsonButtonList = new List<string>();
            foreach (var keyValue in answers)
            {
                // For activity "k1" and answer key "yes", this yields
                // {"activityKey":"k1","path":"yes"}, which becomes the reply mail's subject; the
                // dictionary value is only the visible link text.
                string confirmationSer =
                    System.Text.Json.JsonSerializer.Serialize(new { activityKey = activityUniqKey, path = keyValue.Key });
                // HtmlEncode turns the JSON quotes into entities so they don't end the href
                // attribute early.
                jsonButtonList.Add(
                    $"<a href=\"{mail}{ System.Web.HttpUtility.HtmlEncode(confirmationSer)}\">{keyValue.Value}</a>");
            }
            var body = question + "<br><br>" + string.Join("<br><br>", jsonButtonList);

            await _userNotificationService.SendEmailNotificationAsync(subject, body, recipientEmail, mailAccount, cancellationToken);
        }

        public async Task<IEnumerable<ConfirmationPathModel>> GetConfirmationResponsesAsync(List<ConfirmationPathRequest> activityKeyList,
            CancellationToken cancellationToken = default)
        {
            // Requests without an account id add no id here but are still passed whole to the mail
            // service; Distinct loads each account once.
            var accountIds = activityKeyList.Where(p => p.MailAccountId.HasValue).Select(p => p.MailAccountId.Value)
                .Distinct().ToArray();
            var accounts = await _mailAccountsService.GetListByIdAsync(accountIds);
            return await _mailService.GetConfirmationPathAsync(accounts, activityKeyList, cancellationToken);
        }
    }
}
