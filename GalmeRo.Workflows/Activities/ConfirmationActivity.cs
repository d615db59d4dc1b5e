/*
 * Sends a confirmation request by mail and marks the activity as Blocking. HandleAsync wraps the
 * raw parameters in ConfirmationParameters and resolves tags in the subject and question through
 * ITagService, using earlier results and the workflow's parameters. It then passes these, together
 * with the sender account, recipient and answer map, to IConfirmationService. The request carries
 * a key built from the workflow instance id and this activity's Id. HandleAsync itself returns no
 * results.
 */
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Workflows.Contracts.Extensions;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Activitites;
using GalmeRo.Workflows.Contracts.Models.Enums;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Contracts.Models.Presentation;
using GalmeRo.Workflows.Core.Activities;
using GalmeRo.Workflows.Core.Exceptions;
using GalmeRo.Workflows.Services.Contracts;

namespace GalmeRo.Workflows.Activities;

public sealed class ConfirmationActivity : ActivityImplementation, IActivityImplementation
{
    private readonly IConfirmationService _confirmationService;
    private readonly ITagService _tagService;

    public ConfirmationActivity(IConfirmationService confirmationService, ITagService tagService)
    {
        _confirmationService = confirmationService;
        _tagService = tagService;
    }

    ActivityBehaviors IActivityImplementation.Behavior => ActivityBehaviors.Blocking;

    /// <summary>
    /// SenderMailAccountId and RecipientEmail are required, while the subject and question are
    /// optional tagged text. Any further parameters supplied to the activity become answer options,
    /// as ConfirmationParameters shows.
    /// </summary>
    public override ActivityInterface ActivityInterface => new()
    {
        Parameters =
        [
            new ActivityParameter.SelectorParameter<SelectorData.LongData>(
                "SenderMailAccountId",
                IsRequired: true,
                SourceType: ParameterSourceTypes.MailAccount,
                AllowClear: false
            )
            {
                DisplayOnBlock = true,
                DisplayNameAsIs = false,
            },
            new ActivityParameter.PlainTextParameter(
                "RecipientEmail",
                IsRequired: true
            )
            {
                DisplayOnBlock = true,
                DisplayNameAsIs = false
            },
            new ActivityParameter.AdvancedTextParameter("EmailSubject", false) { DisplayNameAsIs = false },
            new ActivityParameter.AdvancedTextParameter("Question", false) { DisplayNameAsIs = false }
        ],
        Results =
        [
            new("AnswerNumber", ActivityDataTypes.Text)
        ]
    };

    /// <summary>
    /// Unlike the condition block, this block has an error path, with a Failed port on the left
    /// beside the Out port on the right.
    /// </summary>
    public override BlockInterface BlockInterface => new()
    {
        Ports =
        [
            new ActivityPort(ActivityPortAlignment.Bottom, PortOutcomes.InBottom),
            new ActivityPort(ActivityPortAlignment.Left, PortOutcomes.Failed),
            new ActivityPort(ActivityPortAlignment.Right, PortOutcomes.Out),
            new ActivityPort(ActivityPortAlignment.Top, PortOutcomes.InTop),
        ],
        HasErrorPath = true,
        PortComposition = PortCompositions.Conditional
    };

    public override async Task<List<ActivityResult>?> HandleAsync(List<ActivityParameter> parameters, Dictionary<Guid, List<ActivityResult>> results,
        CancellationToken cancellationToken)
    {
        // Subject, question and answers are read once when this object is built, but sender and
        // recipient are looked up again each time their properties are read.
        var activityParameters = new ConfirmationParameters(_tagService, parameters, WorkflowContext.ListParameters());
        var activityKey = new ActivityUniqueKey(WorkflowContext.InstanceId, Id).ToString();

        var subject = await activityParameters.GetSubjectAsync(results);
        var question = await activityParameters.GetQuestionAsync(results);

        // The sender and recipient properties are evaluated only here, after both tag replacements
        // have run. A missing sender therefore throws ActivityExecutionException before anything
        // is sent, but only after the tag service has already been called twice.
        await _confirmationService.SendConfirmationRequestAsync(
            activityParameters.SenderMailAccountId,
            activityParameters.RecipientEmail,
            activityKey,
            question,
            subject,
            activityParameters.Answers,
            cancellationToken
        );

        // No result, including the declared AnswerNumber, is produced here.
        return new List<ActivityResult>();
    }

    /// <summary>
    /// Gives a typed view over the activity's parameter list. Optional texts and answers are
    /// extracted once in the constructor, while required values are read lazily and throw
    /// ActivityExecutionException when their value is null.
    /// </summary>
    private class ConfirmationParameters
    {
        private readonly ITagService _tagService;

        private readonly List<ActivityParameter> _activityParameters;
        private readonly List<ActivityParameter> _workflowParameters;

        private readonly string _parametrizedSubject;
        private readonly string _parametrizedQuestion;

        private readonly Dictionary<string, string> _answers;

        public ConfirmationParameters(ITagService tagService, List<ActivityParameter> activityParameters, List<ActivityParameter> workflowParameters)
        {
            _tagService = tagService;
            _activityParameters = activityParameters;
            _workflowParameters = workflowParameters;

            _parametrizedSubject = _activityParameters.GetParameter<ActivityParameter.AdvancedTextParameter>("EmailSubject")?.Value ?? string.Empty;
            _parametrizedQuestion = _activityParameters.GetParameter<ActivityParameter.AdvancedTextParameter>("Question")?.Value ?? string.Empty;

            // Every parameter other than the four named ones is treated as an answer option and
            // must be a PlainTextParameter, or the Cast throws. Options with null or empty values
            // are dropped, and a repeated name makes ToDictionary throw. For example, Answer1 =
            // "Yes" and Answer2 = "" give {Answer1: "Yes"}.
            _answers = _activityParameters
                .Where(x => x.Name != "RecipientEmail" && x.Name != "EmailSubject" && x.Name != "Question" && x.Name != "SenderMailAccountId")
                .Cast<ActivityParameter.PlainTextParameter>()
                .Where(x => !string.IsNullOrEmpty(x.Value))
                .ToDictionary(k => k.Name, v => v.Value ?? string.Empty);
        }

        /// <summary>
        /// Throws when the selector holds no value; a parameter that is absent is left to
        /// GetRequiredParameter.
        /// </summary>
        public long SenderMailAccountId =>
            _activityParameters.GetRequiredParameter<ActivityParameter.SelectorParameter<SelectorData.LongData>>("SenderMailAccountId").Value?.Value ?? throw new ActivityExecutionException("SenderMailAccountId is null");

        /// <summary>
        /// Only a null value throws; an empty string is returned as it is.
        /// </summary>
        public string RecipientEmail =>
            _activityParameters.GetRequiredParameter<ActivityParameter.PlainTextParameter>("RecipientEmail").Value ?? throw new ActivityExecutionException("RecipientEmail is null or empty");

        public Dictionary<string, string> Answers => _answers;

        /// <summary>
        /// Both text getters pass the stored template with the current results and the workflow
        /// parameters. An absent template arrives as an empty string.
        /// </summary>
        public async Task<string> GetSubjectAsync(Dictionary<Guid, List<ActivityResult>> currentActivityResults) =>
            await _tagService.ReplaceTagsInTextAsync(_parametrizedSubject, currentActivityResults, _workflowParameters, true);

        public async Task<string> GetQuestionAsync(Dictionary<Guid, List<ActivityResult>> currentActivityResults) =>
            await _tagService.ReplaceTagsInTextAsync(_parametrizedQuestion, currentActivityResults, _workflowParameters, true);
    }
}
