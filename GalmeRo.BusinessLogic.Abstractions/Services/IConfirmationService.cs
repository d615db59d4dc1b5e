/*
 * Confirmation requests: a question with a subject and a string-to-string answers map is sent from
 * a mail account to a recipient under an activity key, and responses are later fetched for a list
 * of requests.
 */
using GalmeRo.BusinessLogic.Abstractions.Models;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface IConfirmationService
{
    /// <summary>
    /// The cancellation token is optional and defaults to none.
    /// </summary>
    Task SendConfirmationRequestAsync(long mailAccountId, string recipientEmail, string activityUniqKey, string question, 
        string subject, Dictionary<string, string> answers, CancellationToken cancellationToken = default);
    Task<IEnumerable<ConfirmationPathModel>> GetConfirmationResponsesAsync(List<ConfirmationPathRequest> activityKeyList,
            CancellationToken cancellationToken = default);
}
