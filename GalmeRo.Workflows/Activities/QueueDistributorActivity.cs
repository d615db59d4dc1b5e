/*
 * Reads a count produced by an earlier activity and asks the work-activity service to add that
 * many items for a work definition, tied to a data queue. HandleAsync first turns the referenced
 * result property into a string and requires it to parse as an int. It then confirms that the
 * selected data queue exists and passes the work id, the count and the loaded queue's id onward. A
 * failed check throws ActivityExecutionException, and the activity returns no results.
 */
using GalmeRo.Workflows.Contracts.Extensions;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Activitites;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using static GalmeRo.Workflows.Contracts.Models.Parameters.SelectorData;
using GalmeRo.Workflows.Core.Exceptions;
using GalmeRo.Workflows.Services.Handlers;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Workflows.Activities;

public sealed class QueueDistributorActivity : ActivityImplementation, IActivityImplementation
{
    private readonly IDataQueuesWorkflowService _queuesService;
    private readonly IWorkActivityService _workActivityService;

    public QueueDistributorActivity(IDataQueuesWorkflowService queuesService, IWorkActivityService workActivityService)
    {
        _queuesService = queuesService;
        _workActivityService = workActivityService;
    }

    ActivityBehaviors IActivityImplementation.Behavior => ActivityBehaviors.Regular;

    public override ActivityInterface ActivityInterface => new()
    {
        Parameters =
        [
            new ActivityParameter.ActivityResultPropParameter("ParamName", true)
            {
                DisplayNameAsIs = false
            },
            new ActivityParameter.SelectorParameter<LongData>(nameof(QueueDistributorParameters.WorkId), true, ParameterSourceTypes.WorkDefinition, false)
            {
                DisplayOnBlock = true,
                DisplayNameAsIs = false
            },
            new ActivityParameter.SelectorParameter<LongData>(nameof(QueueDistributorParameters.QueueId), true, ParameterSourceTypes.DataQueue, false)
            {
                DisplayOnBlock = true,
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
        var input = new QueueDistributorParameters(parameters);
        // The ParamName lookup already ran when the wrapper was constructed, so a missing
        // reference throws before this line is reached.
        var resultValue = results.GetResultValue(input.ReferencedParameter);

        // For example, "25" yields 25. Null, "", "2.5" or "3000000000" fail int.TryParse and
        // throw. A negative value such as "-3" parses and is not rejected here.
        if (string.IsNullOrEmpty(resultValue) || !int.TryParse(resultValue, out var dataItemsCount))
        {
            throw new ActivityExecutionException("Target property value could not be found or parsed");
        }

        // The queue is loaded only to confirm that it exists. The id passed on is taken from the
        // loaded queue, not from the raw parameter.
        var queue = await _queuesService.GetQueueByIdAsync(input.QueueId) ??
            throw new ActivityExecutionException("Target queue could not be found");

        await _workActivityService.AddItemsToWorkQueueAsync(input.WorkId, dataItemsCount, queue.Id, cancellationToken);

        return [];
    }

    private class QueueDistributorParameters(List<ActivityParameter> parameters)
    {
        /// <summary>
        /// This value is resolved eagerly in the field initializer. A null value therefore throws
        /// as soon as the wrapper is created, before WorkId or QueueId are read.
        /// </summary>
        private readonly ActivityResultParameter _referencedParameter = parameters
                .GetRequiredParameter<ActivityParameter.ActivityResultPropParameter>("ParamName").Value ??
            throw new ActivityExecutionException("ParamName is not defined");

        /// <summary>
        /// Both ids are read lazily on each access, and the Value! dereference throws if no
        /// selection was made.
        /// </summary>
        public long WorkId => parameters.GetRequiredParameter<ActivityParameter.SelectorParameter<LongData>>(nameof(WorkId)).Value!.Value;
        public long QueueId => parameters.GetRequiredParameter<ActivityParameter.SelectorParameter<LongData>>(nameof(QueueId)).Value!.Value;
        public ActivityResultParameter ReferencedParameter => _referencedParameter;
    }
}
