/*
 * Builds subject and body pairs for two emails: a robot error on a work item for an agent, and a
 * locked user in a language.
 */
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface ITemplateService
    {
        Task<(string subject, string body)> ConstructRobotErrorEmailAsync(long workItemId, Agent agent, CancellationToken cancellationToken = default);
        Task<(string subject, string body)> ConstructLockUserEmailAsync(string userName, string language);
    }
}
