/*
 * Builds one data-queue item from the block's configured parameters and pushes it onto the
 * selected queue. ActivityInterface declares the parameters that the block exposes. At run time
 * HandleAsync wraps the supplied parameters in PushQueueElementParameters. It then resolves tags
 * in the Value text against earlier activity results and workflow parameters, and hands the
 * assembled item to the queue service. The activity produces no results and declares no error
 * path.
 */
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Activitites;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using static GalmeRo.Workflows.Contracts.Models.Parameters.SelectorData;
using GalmeRo.Workflows.Services.Contracts;
using GalmeRo.BusinessLogic.Abstractions.Models.DataQueueItems;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Workflows.Contracts.Extensions;

namespace GalmeRo.Workflows.Activities;

public sealed class PushQueueElementActivity : ActivityImplementation, IActivityImplementation
{
    private readonly IDataQueuesWorkflowService _queueService;
    private readonly ITagService _tagService;

    public PushQueueElementActivity(IDataQueuesWorkflowService queueService, ITagService tagService)
    {
        _queueService = queueService;
        _tagService = tagService;
    }

    ActivityBehaviors IActivityImplementation.Behavior => ActivityBehaviors.Regular;

    /// <summary>
    /// Most parameter names come from nameof on the nested class's properties, so renaming one of
    /// those properties changes the name the block stores and looks up. Value is a literal instead,
    /// and it must stay equal to the literal read in _parametrizedValue.
    /// </summary>
    public override ActivityInterface ActivityInterface => new()
    {
        Parameters =
        [
            new ActivityParameter.SelectorParameter<LongData>(nameof(PushQueueElementParameters.QueueId), true, ParameterSourceTypes.DataQueue, false)
            {
                DisplayOnBlock = true,
                DisplayNameAsIs = false
            },
            new ActivityParameter.AdvancedTextParameter("Value", true)
            {
                DisplayNameAsIs = false
            },
            new ActivityParameter.SelectorParameter<QueueItemPriorityData>(nameof(PushQueueElementParameters.Priority), false,
                ParameterSourceTypes.DataQueueItemPriority, true)
            {
                DisplayOnBlock = true, DisplayNameAsIs = false
            },
            new ActivityParameter.DateTimeParameter(nameof(PushQueueElementParameters.PostponeDate), false)
            {
                DisplayNameAsIs = false
            },
            new ActivityParameter.DateTimeParameter(nameof(PushQueueElementParameters.DeadlineDate), false)
            {
                DisplayNameAsIs = false
            },
            new ActivityParameter.PlainTextParameter(nameof(PushQueueElementParameters.Comment), false)
            {
                DisplayNameAsIs = false
            },
            new ActivityParameter.PlainTextParameter(nameof(PushQueueElementParameters.Reference), false)
            {
                DisplayNameAsIs = false
            },
            new ActivityParameter.BooleanParameter(nameof(PushQueueElementParameters.IsReferenceUnique), false)
            {
                DisplayNameAsIs = false
            },
            new ActivityParameter.PlainNumberParameter(nameof(PushQueueElementParameters.SlaTotal), false)
            {
                DisplayNameAsIs = false
            }
        ],
        Results = []
    };

    public override BlockInterface BlockInterface =>
        ActivityImplementation.DefaultBlockInterface with { HasErrorPath = false, PortComposition = Contracts.Models.Enums.PortCompositions.Regular };

    public override async Task<List<ActivityResult>> HandleAsync(List<ActivityParameter> parameters,
        Dictionary<Guid, List<ActivityResult>> results, CancellationToken cancellationToken)
    {
        // Workflow-level parameters are passed in here so that GetValueAsync can resolve tags that
        // refer to them, as well as tags that refer to prior activity results.
        var input = new PushQueueElementParameters(_tagService, parameters, this.WorkflowContext.ListParameters());
        var dataQueueItemValue = await input.GetValueAsync(results);
        // The constructor takes its arguments by position, so this order must match its signature.
        // Priority is cast to int, so for example Medium is stored as that enum member's
        // underlying number.
        var dataQueueElement = new DataQueueItemModelNew(
            dataQueueItemValue,
            (int)input.Priority,
            input.PostponeDate,
            input.DeadlineDate,
            input.Comment,
            input.Reference,
            input.IsReferenceUnique,
            null,
            null,
            createNewQueue: false,
            input.SlaTotal
        );

        // Reading QueueId dereferences the selector's value with Value!, so this line throws if no
        // queue was selected.
        await _queueService.PushElementToQueueAsync(input.QueueId, dataQueueElement);

        return [];
    }

    /// <summary>
    /// Except for the Value text, each property re-reads the activity parameter list every time it
    /// is accessed. Nothing is cached, so reading the same property twice repeats the lookup.
    /// </summary>
    private sealed class PushQueueElementParameters(ITagService tagService, List<ActivityParameter> activityParameters, List<ActivityParameter> workflowParameters)
    {
        /// <summary>
        /// This text is read once, when the wrapper is constructed. A null Value becomes an empty
        /// string, so tag replacement never receives null text.
        /// </summary>
        private readonly string _parametrizedValue = activityParameters.GetRequiredParameter<ActivityParameter.AdvancedTextParameter>("Value").Value ?? string.Empty;

        public long QueueId => activityParameters.GetRequiredParameter<ActivityParameter.SelectorParameter<LongData>>(nameof(QueueId)).Value!.Value;
        public string? Reference => activityParameters.GetParameter<ActivityParameter.PlainTextParameter>(nameof(Reference))?.Value;
        /// <summary>
        /// The priority falls back to Medium if the parameter is missing or no priority was chosen.
        /// </summary>
        public QueueItemPriority Priority => (activityParameters.GetParameter<ActivityParameter.SelectorParameter<QueueItemPriorityData>>(nameof(Priority)))?.Value?.Priority ?? QueueItemPriority.Medium;
        public string? Comment => activityParameters.GetParameter<ActivityParameter.PlainTextParameter>(nameof(Comment))?.Value;
        /// <summary>
        /// Comparing with == true makes a missing parameter or a null value count as false.
        /// </summary>
        public bool IsReferenceUnique => activityParameters.GetParameter<ActivityParameter.BooleanParameter>(nameof(IsReferenceUnique))?.Value == true;
        public int? SlaTotal => activityParameters.GetParameter<ActivityParameter.PlainNumberParameter>(nameof(SlaTotal))?.Value;
        public DateTime? PostponeDate => activityParameters.GetParameter<ActivityParameter.DateTimeParameter>(nameof(PostponeDate))?.Value;
        public DateTime? DeadlineDate => activityParameters.GetParameter<ActivityParameter.DateTimeParameter>(nameof(DeadlineDate))?.Value;
        public async Task<string> GetValueAsync(Dictionary<Guid, List<ActivityResult>> currentActivityResults)
        {
            // Tags are resolved against the results dictionary passed in at call time, so the
            // outcome depends on which earlier activities have already stored their results.
            return await tagService.ReplaceTagsInTextAsync(_parametrizedValue, currentActivityResults, workflowParameters, true);
        }
    }
}
