/*
 * Counts the items in a data queue that match an optional reference, priority and comment, then
 * either branches on that count or waits on it. When AddFalseBranch is set, the activity checks
 * once and returns an Else outcome if the count has not passed QueueLength. Otherwise it polls the
 * queue service every QueueUpdateDelay seconds until the count exceeds QueueLength or the run is
 * cancelled. QueueTriggerParameters reads the block's settings from the parameter list, and
 * HandleAsync passes them to IDataQueuesWorkflowService and RunQueueAwaiterAsync. The result is
 * the final count, returned as text under the name Count.
 */
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Workflows.Contracts.Extensions;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Activitites;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Contracts.Models.Presentation;
using GalmeRo.Workflows.Core.Activities;

namespace GalmeRo.Workflows.Activities;

public sealed class QueueTriggerActivity : ActivityImplementation, IActivityImplementation
{
    /// <summary>
    /// Queue service used for every count query, both the first check and each poll.
    /// </summary>
    private readonly IDataQueuesWorkflowService _queueService;

    public QueueTriggerActivity(IDataQueuesWorkflowService queueService)
    {
        _queueService = queueService;
    }

    ActivityBehaviors IActivityImplementation.Behavior => ActivityBehaviors.Regular;

    /// <summary>
    /// Describes the block's settings to the designer: the required queue selector cannot be
    /// cleared, QueueLength and QueueUpdateDelay have a minimum of 0, and Count is the only
    /// declared result.
    /// </summary>
    public override ActivityInterface ActivityInterface => new()
    {
        Parameters =
        [
            new ActivityParameter.SelectorParameter<SelectorData.LongData>(
                Name: "QueueId",
                IsRequired: true,
                SourceType: ParameterSourceTypes.DataQueue,
                AllowClear: false)
            {
                DisplayOnBlock = true,
                DisplayNameAsIs = false
            },

            new ActivityParameter.PlainTextParameter("Reference", false)
            {
                DisplayNameAsIs = false
            },

            new ActivityParameter.SelectorParameter<SelectorData.QueueItemPriorityData>(
                Name: "Priority",
                IsRequired: false,
                SourceType: ParameterSourceTypes.DataQueueItemPriority,
                true)
            {
                DisplayNameAsIs = false
            },

            new ActivityParameter.PlainTextParameter("Comment", false)
            {
                DisplayNameAsIs = false
            },

            new ActivityParameter.PlainNumberParameter(
                Name: "QueueLength",
                IsRequired: false,
                Min: 0)
            {
                DisplayOnBlock = true,
                DisplayNameAsIs = false
            },

            new ActivityParameter.PlainNumberParameter(
                Name: "QueueUpdateDelay",
                IsRequired: false,
                Min: 0)
            {
                DisplayOnBlock = true,
                DisplayNameAsIs = false
            },

            new ActivityParameter.BooleanParameter(
                Name: "AddFalseBranch",
                IsRequired: false)
            {
                DisplayNameAsIs = false
            }
        ],
        Results =
        [
            new ActivityResult(
                name: "Count",
                type: ActivityDataTypes.Number)
        ]
    };

    /// <summary>
    /// Four ports: Out on the left, Else on the right, Failed at the bottom and an input at the
    /// top; HandleAsync names an outcome explicitly only when it picks Else.
    /// </summary>
    public override BlockInterface BlockInterface => new()
    {
        Ports =
        [
            new ActivityPort(
                allignment: ActivityPortAlignment.Left,
                outcome: PortOutcomes.Out),

            new ActivityPort(
                allignment: ActivityPortAlignment.Right,
                outcome: PortOutcomes.Else),

            new ActivityPort(
                allignment: ActivityPortAlignment.Bottom,
                outcome: PortOutcomes.Failed),

            new ActivityPort(
                allignment: ActivityPortAlignment.Top,
                outcome: PortOutcomes.InTop)
        ],
        HasErrorPath = true,
        PortComposition = Contracts.Models.Enums.PortCompositions.Conditional
    };

    public override async Task<List<ActivityResult>> HandleAsync(List<ActivityParameter> parameters, Dictionary<Guid, List<ActivityResult>> results, CancellationToken cancellationToken)
    {
        var input = new QueueTriggerParameters(parameters);

        // One count is taken up front for both modes; the priority is passed as its integer enum
        // value, and a null reference, priority or comment is passed through unchanged.
        var currentItemsCount = await _queueService.GetQueueItemsCountAsync(input.QueueId, input.Reference, (int?)input.Priority, input.Comment);

        if (input.AddFalseBranch)
        {
            // The threshold is strict, so the queue must hold more than QueueLength items to pass.
            // With QueueLength 5, a count of 5 returns Else and a count of 6 returns Count 6.
            if (input.QueueLength >= currentItemsCount)
            {
                return
                [
                    new(Constants.Outcomes.OUTCOME, ActivityDataTypes.Text, PortOutcomes.Else.ToString())
                ];
            }
        }
        else
        {
            // Without a false branch the activity blocks until the threshold is passed. The
            // returned Count is then the first polled value above QueueLength, or the last one
            // seen when cancellation stops the wait.
            currentItemsCount = await RunQueueAwaiterAsync(
                currentItemsCount,
                input.QueueId,
                input.QueueLength,
                input.Reference,
                (int?)input.Priority,
                input.Comment,
                input.QueueUpdateDelay,
                cancellationToken);
        }

        return
        [
            new("Count", ActivityDataTypes.Number, currentItemsCount.ToString())
        ];
    }

    private async Task<int> RunQueueAwaiterAsync(
        int initialItemsCount,
        long queueId,
        int queueLengthParameter,
        string? reference,
        int? priority,
        string? comment,
        int queueUpdateDelay,
        CancellationToken cancellationToken)
    {
        return await Task.Run(async () =>
        {
            var currentQueueItemsCount = initialItemsCount;

            // Uses the same strict rule as the false-branch check; if the initial count already
            // exceeds the length, the loop is skipped and no query or delay happens.
            while (currentQueueItemsCount <= queueLengthParameter)
            {
                // Cancellation seen here ends the loop normally and returns the last count instead
                // of throwing.
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                currentQueueItemsCount = await
                    _queueService.GetQueueItemsCountAsync(queueId, reference, priority, comment);

                // The delay follows the query, so even after the count rises the loop waits one
                // more period before rechecking; with QueueUpdateDelay 10 this is up to 10
                // seconds, and a value of 0 makes the loop poll without pause.
                await Task.Delay(
                    (int)TimeSpan.FromSeconds(queueUpdateDelay).TotalMilliseconds,
                    cancellationToken);
            }

            return currentQueueItemsCount;
        })
        .ContinueWith(t =>
        {
            // A failure inside the loop is rethrown as its AggregateException so that it reaches
            // the caller of HandleAsync.
            if (t.IsFaulted)
            {
                throw t.Exception;
            }

            return t.Result;
        })
        .ConfigureAwait(false);
    }

    #region QueueTrigger parameters

    /// <summary>
    /// Typed view over the raw parameter list; each property searches the list again on every read,
    /// so values reflect the list as it is at that moment.
    /// </summary>
    private sealed class QueueTriggerParameters
    {
        private const int DEFAULT_UPDATE_PERIOD_SEC = 10;

        private readonly List<ActivityParameter> _parameters;

        public QueueTriggerParameters(List<ActivityParameter> parameters)
        {
            _parameters = parameters;
        }

        /// <summary>
        /// The null-forgiving access assumes the required selector holds a value.
        /// </summary>
        public long QueueId => _parameters
            .GetRequiredParameter<ActivityParameter.SelectorParameter<SelectorData.LongData>>("QueueId").Value!.Value;

        public string? Reference => _parameters
            .GetParameter<ActivityParameter.PlainTextParameter>("Reference")?.Value;

        public QueueItemPriority? Priority
        {
            get
            {
                return _parameters
                    .GetParameter<ActivityParameter.SelectorParameter<SelectorData.QueueItemPriorityData>>("Priority")?.Value?.Priority;
            }
        }

        public string? Comment => _parameters
            .GetParameter<ActivityParameter.PlainTextParameter>("Comment")?.Value;

        /// <summary>
        /// A missing or empty QueueLength becomes 0, so any non-empty queue passes the threshold.
        /// </summary>
        public int QueueLength => _parameters
            .GetParameter<ActivityParameter.PlainNumberParameter>("QueueLength")?.Value ?? 0;

        public bool AddFalseBranch => _parameters
            .GetParameter<ActivityParameter.BooleanParameter>("AddFalseBranch")?.Value ?? false;

        /// <summary>
        /// A missing delay falls back to 10 seconds between polls.
        /// </summary>
        public int QueueUpdateDelay => _parameters
            .GetParameter<ActivityParameter.PlainNumberParameter>("QueueUpdateDelay")?.Value ?? DEFAULT_UPDATE_PERIOD_SEC;
    }

    #endregion
}
