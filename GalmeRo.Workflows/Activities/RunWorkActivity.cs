/*
 * Runs one work definition chosen in the block and turns its outcome into activity results.
 * HandleAsync builds a RunWorkCommand from the selected WorkId, the activity and workflow
 * identifiers, the block's other parameters and the workflow parameters. It records the work
 * definition in the workflow context, then passes the command to IWorkActivityService. Only the
 * first returned result is used, and an empty response or a status other than Succeed raises
 * ActivityExecutionException. On success the results are Status followed by every script parameter
 * the work reported.
 */
using GalmeRo.Common.Models.Enums;
using GalmeRo.Workflows.Contracts.Extensions;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Activitites;
using GalmeRo.Workflows.Contracts.Models.Enums;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Contracts.Models.Presentation;
using GalmeRo.Workflows.Core.Exceptions;
using GalmeRo.Workflows.Services.Handlers;

namespace GalmeRo.Workflows.Activities;

public sealed class RunWorkActivity : ActivityImplementation, IActivityImplementation
{
    private readonly IWorkActivityService _activityService;

    public RunWorkActivity(IWorkActivityService activityService)
    {
        _activityService = activityService;
    }

    ActivityBehaviors IActivityImplementation.Behavior => ActivityBehaviors.Regular;

    public override ActivityInterface ActivityInterface => new()
    {
        Parameters =
        [
            new ActivityParameter.SelectorParameter<SelectorData.LongData>(
                Name: "WorkId",
                IsRequired: true,
                SourceType: ParameterSourceTypes.WorkDefinition,
                AllowClear: false)
            {
                DisplayOnBlock = true,
                DisplayNameAsIs = false
            }
        ],
        Results =
        [
            new ActivityResult(
                name: "Status",
                type: ActivityDataTypes.Text)
        ]
    };

    public override BlockInterface BlockInterface => new()
    {
        Ports =
        [
            new ActivityPort(
                allignment: ActivityPortAlignment.Left,
                outcome: PortOutcomes.Failed),

            new ActivityPort(
                allignment: ActivityPortAlignment.Right,
                outcome: PortOutcomes.Out),

            new ActivityPort(
                allignment: ActivityPortAlignment.Bottom,
                outcome: PortOutcomes.InBottom),

            new ActivityPort(
                allignment: ActivityPortAlignment.Top,
                outcome: PortOutcomes.InTop)
        ],
        HasErrorPath = true,
        PortComposition = PortCompositions.Conditional
    };

    public override async Task<List<ActivityResult>> HandleAsync(List<ActivityParameter> parameters, Dictionary<Guid, List<ActivityResult>> results, CancellationToken cancellationToken)
    {
        var input = new RunWorkParameters(parameters);

        // ActivityParameters excludes the WorkId selector, and the spread puts the workflow
        // parameters into a new list rather than sharing the context's collection.
        var workParams = new RunWorkCommand
        {
            WorkDefinitionId = input.WorkId,
            ActivityId = base.Id,
            WorkflowSchemaId = WorkflowContext.SchemaId,
            WorkflowInstanceId = WorkflowContext.InstanceId,
            ActivityParameters = input.ListWorkParameters(),
            WorkflowParameters = [.. WorkflowContext.Parameters]
        };

        // The definition id is added to the context before the work runs, so it is recorded even
        // if the run throws.
        WorkflowContext.AddWorkDefinitionId(workParams.WorkDefinitionId);

        // The command is sent as a one-item batch together with all earlier activity results.
        List<WorkResultModel> workResult = await _activityService
            .RunWorkAsync([workParams], results, cancellationToken);

        if(workResult == null || workResult.Count == 0)
            throw new ActivityExecutionException("No work results returned.");

        WorkResultModel reportBase = workResult[0];

        // Any status other than Succeed fails the activity, so the Status result below is always
        // the text of WorkStatus.Succeed.
        if(reportBase.Status != WorkStatus.Succeed)
            throw new ActivityExecutionException("The work item was not completed successfully.");

        List<ActivityResult> result =
        [
            new("Status", ActivityDataTypes.Text, reportBase.Status.ToString())
        ];

        // Each script output becomes a result with its own name, data type and value, appended
        // after Status in the order the work reported them.
        foreach(WorkResultItemModel? item in reportBase.ScriptParameters)
        {
            result.Add(new(item.Name, item.ActivityDataType, item.Value));
        }

        return await Task.FromResult(result);
    }

    #region RunWork parameters

    internal class RunWorkParameters
    {
        private readonly List<ActivityParameter> _parameters;

        public RunWorkParameters(List<ActivityParameter> parameters)
        {
            _parameters = parameters;
        }

        public long WorkId => _parameters
            .GetRequiredParameter<ActivityParameter.SelectorParameter<SelectorData.LongData>>("WorkId").Value!.Value;

        public List<ActivityParameter> ListWorkParameters()
        {
            // The filter ignores case under the current culture, so a parameter named workid is
            // dropped as well.
            return [.. _parameters.Where(x => !x.Name.Equals("WorkId", StringComparison.CurrentCultureIgnoreCase))];
        }
    }

    #endregion
}
