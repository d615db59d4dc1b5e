/*
 * Stores, restores and deletes the Elsa state of paused master workflows for ElsaWorkflowRunner.
 * Saving registers the workflow and saves the instance state. Restoring finds a Running instance
 * holding the requested bookmark, loads its stored graph, copies activity wrappers over from a
 * fresh translation of the MasterWorkflow, optionally injects outside values into one activity,
 * and returns an execution context scheduled at that bookmark. Removing deletes the instance and
 * its definitions. Restoring depends on an earlier save of the same instance.
 */
using System.Linq;
using Elsa.Extensions;
using Elsa.Workflows;
using Elsa.Workflows.Activities;
using Elsa.Workflows.Activities.Flowchart.Activities;
using Elsa.Workflows.Management;
using Elsa.Workflows.Management.Filters;
using Elsa.Workflows.Memory;
using Elsa.Workflows.Models;
using Elsa.Workflows.Runtime;
using Microsoft.Extensions.DependencyInjection;
using GalmeRo.BusinessLogic.Abstractions.Cache;
using GalmeRo.Workflows.Core.Activities;
using GalmeRo.Workflows.Core.Models.State;
using GalmeRo.Workflows.Core.Workflows;
using GalmeRo.Workflows.Elsa.Activities;

namespace GalmeRo.Workflows.Elsa;

internal sealed class ElsaWorkflowStateManager
{
    private readonly IServiceProvider _serviceProvider;
    private readonly IWorkflowInstanceStore _workflowInstanceStore;
    private readonly IWorkflowDefinitionService _workflowDefinitionService;
    private readonly IWorkflowTranslator<Workflow> _workflowTranslator;
    private readonly IWorkflowRegistry _workflowRegistry;
    private readonly IWorkflowInstanceManager _workflowInstanceManager;
    private readonly IWorkflowDefinitionManager _workflowDefinitionManager;

    public ElsaWorkflowStateManager(
        IServiceProvider serviceProvider,
        IWorkflowInstanceStore workflowInstanceStore,
        IWorkflowDefinitionService workflowDefinitionService,
        IWorkflowTranslator<Workflow> workflowTranslator,
        IWorkflowRegistry workflowRegistry,
        IWorkflowInstanceManager workflowInstanceManager,
        IWorkflowDefinitionManager workflowDefinitionManager)
    {
        _serviceProvider = serviceProvider;
        _workflowInstanceStore = workflowInstanceStore;
        _workflowDefinitionService = workflowDefinitionService;
        _workflowTranslator = workflowTranslator;
        _workflowRegistry = workflowRegistry;
        _workflowInstanceManager = workflowInstanceManager;
        _workflowDefinitionManager = workflowDefinitionManager;
    }

    /// <summary>
    /// Returns null rather than throwing when no match or graph is found; lookups by activity Id or
    /// casts that fail below do throw.
    /// </summary>
    public async Task<WorkflowExecutionContext?> RestoreWorkflowContextAsync(WorkflowResumeModel model, MasterWorkflow workflow, CancellationToken cancellationToken)
    {
        // Fetches every Running instance and searches bookmarks in memory; when several hold the
        // same bookmark name, the first one returned wins.
        var workflowInstances = await _workflowInstanceStore.FindManyAsync(new WorkflowInstanceFilter
        {
            WorkflowStatus = WorkflowStatus.Running
        }, cancellationToken);

        var workflowInstance = workflowInstances.FirstOrDefault(x => x.WorkflowState.Bookmarks.Any(b => b.Name == model.BookmarkId));

        if (workflowInstance != null)
        {
            // First always finds a match here, since the instance was selected by the same
            // bookmark name.
            var bookmark = workflowInstance.WorkflowState.Bookmarks.First(x => x.Name == model.BookmarkId);

            // The graph is loaded by the instance's DefinitionVersionId, which ties the resume to
            // the exact version that was stored.
            var workflowGraph = await _workflowDefinitionService.FindWorkflowGraphAsync(workflowInstance.DefinitionVersionId, cancellationToken);
            if (workflowGraph != null)
            {
                if (_workflowTranslator.Translate(workflow).Root is Flowchart flowchart &&
                    workflowGraph.Workflow.Root is Flowchart incomingFlowchart)
                {
                    // Each stored activity receives the ActivityWrapper of the translated activity
                    // with the same Id; a stored activity that is not an ActivityBase, or an Id
                    // missing from the translation, throws and surfaces as Failed in the runner.
                    foreach (var activity in incomingFlowchart.Activities.Cast<ActivityBase>())
                    {
                        var incomingActivity = flowchart.Activities.First(x => x.Id == activity.Id) as ActivityBase;
                        activity.ActivityWrapper = incomingActivity.ActivityWrapper;
                    }


                    // Runs after the wrappers are copied, so outside values land on the same
                    // activity objects that the context is built from.
                    TrySetActivityOutcome(model, incomingFlowchart);

                    // Correlation id, parent instance, input and properties all come from the
                    // stored state, so the resumed run keeps the identity of the paused one.
                    var workflowExecutionContext = await WorkflowExecutionContext.CreateAsync(_serviceProvider, workflowGraph, workflowInstance.WorkflowState, workflowInstance.WorkflowState.CorrelationId, workflowInstance.WorkflowState.ParentWorkflowInstanceId, workflowInstance.WorkflowState.Input, workflowInstance.WorkflowState.Properties, cancellationToken: cancellationToken);

                    // Scheduling the bookmark makes the next run continue at the bookmarked
                    // activity instead of the flowchart's start.
                    workflowExecutionContext.ScheduleBookmark(bookmark);

                    return workflowExecutionContext;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Registers the workflow and then saves the instance state, the pair that
    /// RestoreWorkflowContextAsync later reads back.
    /// </summary>
    public async Task SaveWorkflowStateAsync(RunWorkflowResult workflowResult, CancellationToken cancellationToken)
    {
        await _workflowRegistry.RegisterAsync(workflowResult.Workflow, cancellationToken);
        await _workflowInstanceManager.SaveAsync(workflowResult.WorkflowState, cancellationToken);
    }

    public async Task RemoveWorkflowStateAsync(RunWorkflowResult workflowResult, CancellationToken cancellationToken)
    {
        var workflowInstanceFilter = new WorkflowInstanceFilter
        {
            Id = workflowResult.WorkflowState.Id
        };

        await _workflowInstanceManager.DeleteAsync(workflowInstanceFilter, cancellationToken);
        // Deletes by DefinitionId, so every stored version of this definition is removed, not just
        // the one this run used.
        await _workflowDefinitionManager.DeleteByDefinitionIdAsync(workflowResult.Workflow.Identity.DefinitionId, cancellationToken);
    }

    /// <summary>
    /// Does nothing when ActivityId is absent, matches no ActivityBase in the flowchart, or Values
    /// is empty; a null Values throws.
    /// </summary>
    private static void TrySetActivityOutcome(WorkflowResumeModel model,Flowchart flowchart)
    {
        if (!model.ActivityId.HasValue || flowchart.Activities.FirstOrDefault(x =>
                x.Id == model.ActivityId.Value.ToString()) is not ActivityBase activity) return;

        if (model.Values.Length == 0) return;

        // TryAdd followed by the indexer means the key always ends up holding the latest values,
        // whether or not it already existed.
        if(!activity.CustomProperties.TryAdd(Constants.Incomes.OUTSIDE_PARAMS, model.Values))
        {
            activity.CustomProperties[Constants.Incomes.OUTSIDE_PARAMS] = model.Values;
        }
    }
}
