/*
 * Sends one email per execution through the user notification service. The activity declares a
 * sender mail account, a recipient text and an optional subject and body. At run time the nested
 * SendEmailParameters reads these from the block's parameters, failing early if the sender or
 * recipient is missing. It then runs each text through the tag service together with the results
 * dictionary and the workflow's parameters. The email is sent only after all three texts are
 * resolved, and the activity yields no results of its own.
 */
using System.Text.RegularExpressions;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Workflows.Contracts.Extensions;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Activitites;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using static GalmeRo.Workflows.Contracts.Models.Parameters.SelectorData;
using GalmeRo.Workflows.Core.Activities;
using GalmeRo.Workflows.Core.Exceptions;
using GalmeRo.Workflows.Services.Contracts;

namespace GalmeRo.Workflows.Activities;

public sealed class SendEmailActivity : ActivityImplementation, IActivityImplementation
{
    private readonly IUserNotificationService _userNotificationService;
    private readonly ITagService _tagService;

    private readonly Regex EmailPattern =
        new(
            @"^\s*(;*\s*(?:[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,})?)*\s*$",
            RegexOptions.NonBacktracking);

    public SendEmailActivity(
        IUserNotificationService userNotificationService,
        ITagService tagService)
    {
        _userNotificationService = userNotificationService;
        _tagService = tagService;
    }

    ActivityBehaviors IActivityImplementation.Behavior => ActivityBehaviors.Regular;

    public override ActivityInterface ActivityInterface => new()
    {
        Parameters =
        [
            new ActivityParameter.SelectorParameter<LongData>("SenderMailAccountId", true,
                ParameterSourceTypes.MailAccount, false) { DisplayOnBlock = true },
            new ActivityParameter.AdvancedTextParameter("Email", true, MaxLength: null)
            {
                DisplayOnBlock = true,
                Pattern = EmailPattern,
                ValidationMessageKey = Constants.Translations.MULTIPLE_EMAILS_VALIDATION_FAILED,
                PasteOnlyPlainTextFromClipboard = true
            },
            new ActivityParameter.AdvancedTextParameter("Subject", false, MaxLength: null),
            new ActivityParameter.RichTextParameter("Body", false, MaxLength: null)
        ],
        Results = []
    };

    public override BlockInterface BlockInterface => DefaultBlockInterface with
    {
        HasErrorPath = false,
        PortComposition = Contracts.Models.Enums.PortCompositions.Regular
    };

    public override async Task<List<ActivityResult>> HandleAsync(
        List<ActivityParameter> parameters,
        Dictionary<Guid, List<ActivityResult>> results,
        CancellationToken cancellationToken)
    {
        // Constructing the helper checks the required sender and email values, so a missing one
        // throws before any tag replacement or sending happens.
        var input = new SendEmailParameters(_tagService, parameters, WorkflowContext.ListParameters());

        var senderMailAcountId = input.GetSenderMailAccount();
        // Emails and subject pass true as the last argument of ReplaceTagsInTextAsync and the body
        // passes false; the three awaits run one after another.
        var emails = await input.GetEmailsAsync(results);
        var subject = await input.GetSubjectAsync(results);
        var body = await input.GetBodyAsync(results);

        // Sent only after every text is resolved, so a tag-service failure stops execution before
        // any email goes out; the cancellation token reaches only this call.
        await _userNotificationService.SendEmailNotificationAsync(subject, body, emails, senderMailAcountId,
            cancellationToken);

        return [];
    }

    /// <summary>
    /// Captures raw parameter values once at construction and resolves tags per getter call,
    /// keeping the workflow parameter list for those later replacements.
    /// </summary>
    private class SendEmailParameters
    {
        private readonly ITagService _tagService;

        private readonly List<ActivityParameter> _workflowParameters;
        private readonly long _parametrizedSenderMailAccount;
        private readonly string _parametrizedEmail;
        private readonly string _parametrizedSubject;
        private readonly string _parametrizedBody;

        public SendEmailParameters(
            ITagService tagService,
            List<ActivityParameter> activityParameters,
            List<ActivityParameter> workflowParameters)
        {
            _tagService = tagService;
            _workflowParameters = workflowParameters;
            
            // A null selector value throws ActivityExecutionException; otherwise the inner
            // LongData value is unwrapped to the account id.
            _parametrizedSenderMailAccount = (activityParameters
                                              .GetRequiredParameter<ActivityParameter.SelectorParameter<LongData>>(
                                                  "SenderMailAccountId").Value ??
                                          throw new ActivityExecutionException("Sender MailAccount is null or empty"))
                                              .Value;

            // Only a null Email value throws; an empty string is kept and handed on to tag
            // replacement.
            _parametrizedEmail = activityParameters
                                     .GetRequiredParameter<ActivityParameter.AdvancedTextParameter>(
                                         "Email").Value ??
                                 throw new ActivityExecutionException("Email is null or empty");
            
            // Subject and Body are optional: a missing parameter and a null value both become an
            // empty string, which still goes through tag replacement.
            _parametrizedSubject = activityParameters
                                   .GetParameter<ActivityParameter.AdvancedTextParameter>(
                                       "Subject")?.Value ?? string.Empty;

            
            _parametrizedBody = activityParameters
                                    .GetParameter<ActivityParameter.RichTextParameter>(
                                        "Body")?.Value ?? string.Empty;
        }

        public long GetSenderMailAccount()
        {
            return _parametrizedSenderMailAccount;
        }
        
        public async Task<string> GetEmailsAsync(Dictionary<Guid, List<ActivityResult>> currentActivityResults)
        {
            return await _tagService.ReplaceTagsInTextAsync(_parametrizedEmail, currentActivityResults, _workflowParameters, true);
        }

        public async Task<string> GetSubjectAsync(Dictionary<Guid, List<ActivityResult>> currentActivityResults)
        {
            return await _tagService.ReplaceTagsInTextAsync(_parametrizedSubject, currentActivityResults, _workflowParameters, true);
        }

        public async Task<string> GetBodyAsync(Dictionary<Guid, List<ActivityResult>> currentActivityResults)
        {
            return await _tagService.ReplaceTagsInTextAsync(_parametrizedBody, currentActivityResults, _workflowParameters, false);
        }
    }
}
