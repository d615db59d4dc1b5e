/*
 * Checks whether the master-data entities that a workflow's activity parameters point to can be
 * used under a target access group, and lists those references for storage. Three collectors walk
 * every activity: typed selector parameters, multisource parameters whose text is a number, and
 * references embedded in tagged text. Each collector turns its parameters into the same private
 * item shape and passes them through one shared check, which makes one master-data query per item.
 * ExtractParameters reuses the tagged-text collector, so both public paths see the same embedded
 * references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Contracts.Services;
using GalmeRo.Workflows.Core.Data.Models;
using GalmeRo.Workflows.Core.Models.Validation;
using GalmeRo.Workflows.Core.Workflows;

namespace GalmeRo.Workflows.Services;

internal sealed class WorkflowReferenceService(IMasterDataAccessService masterDataAccessService) : IWorkflowReferenceService
{
    /// <summary>
    /// Source types whose entities are checked against access groups; parameters with any other
    /// source type are skipped by the selector and multisource paths and are never extracted from
    /// them.
    /// </summary>
    private readonly ParameterSourceTypes[] _restrictedSourceList = new[]
    {
        ParameterSourceTypes.RpaParameter,
        ParameterSourceTypes.WorkDefinition,
        ParameterSourceTypes.Scheduler,
        ParameterSourceTypes.DataQueue,
        ParameterSourceTypes.WorkQueue,
        ParameterSourceTypes.AccessGroup,
        ParameterSourceTypes.MailAccount
    };

    private readonly IMasterDataAccessService _masterDataAccessService = masterDataAccessService;

    /// <summary>
    /// The three passes run one after another, not in parallel. A parameter flagged by more than
    /// one pass is reported once, because only the first result per ParameterId survives
    /// DistinctBy.
    /// </summary>
    public async Task<List<ActivityParameterAccessValidationResult>> ValidateAccessGroupsAsync(ActivitySequenceModel activitySequence, long targetAccessGroupId,
        CancellationToken cancellationToken)
    {
        var selectorValidationResults = await ValidateSelectorParametersAsync(activitySequence, targetAccessGroupId, cancellationToken);
        var multisourceValidationResults = await ValidateMultisourceParametersAsync(activitySequence, targetAccessGroupId, cancellationToken);
        var textValidationResults =
            await ValidateTaggedParametersAsync(activitySequence, targetAccessGroupId, cancellationToken);

        return selectorValidationResults.Union(multisourceValidationResults).Union(textValidationResults).DistinctBy(x => x.ParameterId).ToList();
    }
    /// <summary>
    /// Builds one reference per distinct entity used by the sequence; a selector whose Value is
    /// null yields entity id 0. A multisource parameter is kept only when its text parses as a
    /// long, so "abc" is dropped while "42" becomes entity 42.
    /// </summary>
    public List<WorkflowParameterSourceReference> ExtractParameters(ActivitySequenceModel activitySequence, long workflowId)
    {
        var selectorMappings = activitySequence.Activities
            .SelectMany(p => p.Parameters)
            .Where(p => _restrictedSourceList.Contains(p.ValueSourceType))
            .Where(p => p switch
            {
                ActivityParameter.SelectorParameter<SelectorData.LongData> => true,
                ActivityParameter.MultisourceParameter multi => long.TryParse(multi.Value, out _),
                _ => false
            })
            .Select(p => p switch
            {
                ActivityParameter.SelectorParameter<SelectorData.LongData> s => new WorkflowParameterSourceReference(workflowId, s.Value?.Value ?? 0,
                    s.ValueSourceType),
                ActivityParameter.MultisourceParameter m => new WorkflowParameterSourceReference(workflowId, long.Parse(m.Value ?? ""), m.SourceType),
                _ => throw new ArgumentOutOfRangeException(nameof(p), p, null)
            });

        // Tagged references always carry RpaParameter as their source type; the null-forgiving
        // access assumes each collected item has an entity id.
        var taggedMappings = ListTaggedParameters(activitySequence)
            .Select(x => new WorkflowParameterSourceReference(workflowId, x.EntityId!.Value, x.SourceType));

        // Duplicates across the selector and tagged sets are removed with the custom comparer
        // rather than the record's own equality.
        return selectorMappings.Union(taggedMappings).Distinct(new WorkflowParameterSourceReferenceEqualityComparer()).ToList();
    }

    /// <summary>
    /// A selector with no selected value gets a null EntityId, and ValidateParametersAsync skips
    /// it, so an empty selector never counts as a violation.
    /// </summary>
    private async Task<List<ActivityParameterAccessValidationResult>> ValidateSelectorParametersAsync(ActivitySequenceModel activitySequence,
        long targetAccessGroupId,
        CancellationToken cancellationToken)
    {
        var validationItems = new List<ParameterAccessValidationItem>();

        foreach (var activity in activitySequence.Activities)
        {
            var selectParameters = activity.Parameters
                .Where(parameter => parameter is ActivityParameter.SelectorParameter<SelectorData.LongData> &&
                                    _restrictedSourceList.Contains(parameter.ValueSourceType))
                .Cast<ActivityParameter.SelectorParameter<SelectorData.LongData>>()
                .Select(x => new ParameterAccessValidationItem
                {
                    Id = x.Id,
                    Name = x.Name,
                    SourceType = x.ValueSourceType,
                    EntityId = x.Value?.Value,
                    ActivityId = activity.Id,
                    ActivityName = activity.Name
                })
                .ToList();

            validationItems.AddRange(selectParameters);
        }

        return await ValidateParametersAsync(validationItems, targetAccessGroupId, cancellationToken);
    }

    /// <summary>
    /// Unlike ExtractParameters, a multisource value that is not a number is still collected here,
    /// but with a null EntityId, which means it is skipped during checking.
    /// </summary>
    private async Task<List<ActivityParameterAccessValidationResult>> ValidateMultisourceParametersAsync(
        ActivitySequenceModel activitySequence,
        long targetAccessGroupId,
        CancellationToken cancellationToken)
    {
        var validationItems = new List<ParameterAccessValidationItem>();

        foreach (var activity in activitySequence.Activities)
        {
            var multisourceParameters = activity.Parameters
                .Where(parameter => parameter is ActivityParameter.MultisourceParameter multi &&
                                    _restrictedSourceList.Contains(multi.ValueSourceType))
                .Cast<ActivityParameter.MultisourceParameter>()
                .Select(x => new ParameterAccessValidationItem
                {
                    Id = x.Id,
                    Name = x.Name,
                    SourceType = x.ValueSourceType,
                    EntityId = long.TryParse(x.Value, out var value) ? value : null,
                    ActivityId = activity.Id,
                    ActivityName = activity.Name
                })
                .ToList();

            validationItems.AddRange(multisourceParameters);
        }

        return await ValidateParametersAsync(validationItems, targetAccessGroupId, cancellationToken);
    }

    private async Task<List<ActivityParameterAccessValidationResult>> ValidateTaggedParametersAsync(ActivitySequenceModel activitySequence,
        long targetAccessGroupId,
        CancellationToken cancellationToken)
    {
        var taggedParameters = ListTaggedParameters(activitySequence);

        return await ValidateParametersAsync(taggedParameters, targetAccessGroupId, cancellationToken);
    }

    /// <summary>
    /// Parses each non-empty tagged text and keeps only references whose source is Data. Each kept
    /// reference becomes an RpaParameter item that keeps the owning parameter's id and name.
    /// </summary>
    private static List<ParameterAccessValidationItem> ListTaggedParameters(ActivitySequenceModel activitySequence)
    {
        var taggedParameters = new List<ParameterAccessValidationItem>();

        foreach (var activity in activitySequence.Activities)
        {
            var taggedValues = activity.Parameters
                .Where(parameter => parameter is ITaggedTextParameter)
                .Cast<ITaggedTextParameter>()
                .ToList();

            foreach (var taggedTextParameter in taggedValues)
            {
                // Null or empty text is skipped before parsing, so RetrieveParameters only ever
                // receives text.
                if (string.IsNullOrEmpty(taggedTextParameter.Value))
                    continue;

                var result = TagService.RetrieveParameters(taggedTextParameter.Value);
                var referenceParameters = result
                    .Where(x => x.Value.SourceType == TagService.ReferencedParameterSourceTypes.Data)
                    .Select(x => new ParameterAccessValidationItem
                    {
                        Id = taggedTextParameter.Id,
                        Name = taggedTextParameter.Name,
                        SourceType = ParameterSourceTypes.RpaParameter,
                        EntityId = x.Value.RpaParameterId,
                        ActivityId = activity.Id,
                        ActivityName = activity.Name
                    })
                    .ToList();

                taggedParameters.AddRange(referenceParameters);
            }
        }

        // Deduplicates by source type and entity id and keeps the first occurrence. If two
        // parameters in different activities embed the same RPA parameter, only the first one is
        // checked and reported.
        return taggedParameters.DistinctBy(x => new { x.SourceType, x.EntityId }).ToList();
    }

    /// <summary>
    /// Checks items one at a time and returns only those that fail, mapped to result objects. For
    /// example, a WorkQueue item with entity 42 and target group 7 fails when queue 42 belongs to
    /// group 3 or does not exist.
    /// </summary>
    private async Task<List<ActivityParameterAccessValidationResult>> ValidateParametersAsync(List<ParameterAccessValidationItem> parameterList, long targetAccessGroupId, CancellationToken cancellationToken)
    {
        var invalidAccessItems = new List<ParameterAccessValidationItem>();

        foreach (var parameter in parameterList)
        {
            // A null EntityId means no resolvable reference, so there is nothing to look up.
            if (parameter.EntityId == null) 
                continue;
            
            // Each item makes its own awaited query, so the number of master-data calls grows with
            // the number of referenced entities.
            if (!await ValidateAccessByEntityIdAsync(parameter.EntityId.Value, parameter.SourceType, targetAccessGroupId, cancellationToken))
            {
                invalidAccessItems.Add(parameter);
            }
        }

        return invalidAccessItems.Select(x => new ActivityParameterAccessValidationResult
        {
            ParameterId = x.Id,
            ParameterName = x.Name,
            SourceType = x.SourceType,
            ActivityId = x.ActivityId,
            ActivityName = x.ActivityName
        }).ToList();
    }

    private async Task<bool> ValidateAccessByEntityIdAsync(long entityId, ParameterSourceTypes valueSourceType, long targetAccessGroupId, CancellationToken cancellationToken)
    {
        // Only RpaParameter, WorkDefinition, DataQueue, WorkQueue, Scheduler and MailAccount are
        // looked up here; every other source type, including AccessGroup from the restricted
        // list, falls to false and is reported as a violation. A record passes
        // when it exists and has no access group or exactly the target group.
        return valueSourceType switch
        {
            ParameterSourceTypes.RpaParameter => (await _masterDataAccessService.ListRpaParametersAsync(x => x.Id == entityId && (x.AccessGroupId == null || x.AccessGroupId == targetAccessGroupId), cancellationToken)).Count > 0,
            ParameterSourceTypes.WorkDefinition => (await _masterDataAccessService.ListWorkDefinitionsAsync(x => x.Id == entityId && (x.AccessGroupId == null || x.AccessGroupId == targetAccessGroupId), cancellationToken)).Count > 0,
            ParameterSourceTypes.DataQueue => (await _masterDataAccessService.ListDataQueuesAsync(x => x.Id == entityId && (x.AccessGroupId == null || x.AccessGroupId == targetAccessGroupId), cancellationToken)).Count > 0,
            ParameterSourceTypes.WorkQueue => (await _masterDataAccessService.ListWorkQueuesAsync(x => x.Id == entityId && (x.AccessGroupId == null || x.AccessGroupId == targetAccessGroupId), cancellationToken)).Count > 0,
            ParameterSourceTypes.Scheduler => (await _masterDataAccessService.ListSchedulersAsync(x => x.Id == entityId && (x.AccessGroupId == null || x.AccessGroupId == targetAccessGroupId), cancellationToken)).Count > 0,
            ParameterSourceTypes.MailAccount => (await _masterDataAccessService.ListMailAccountsAsync(x => x.Id == entityId && (x.AccessGroupId == null || x.AccessGroupId == targetAccessGroupId), cancellationToken)).Count > 0,
            _ => false
        };
    }

    /// <summary>
    /// Common shape used by all three collectors: Id and Name describe the parameter, EntityId is
    /// the referenced record, and the activity fields say where the parameter sits.
    /// </summary>
    private sealed record ParameterAccessValidationItem
    {
        public Guid Id { get; init; }
        public string? Name { get; init; }
        public ParameterSourceTypes SourceType { get; init; }
        /// <summary>
        /// Null when the parameter holds no usable entity reference; such items are skipped by the
        /// access check.
        /// </summary>
        public long? EntityId { get; init; }
        public Guid? ActivityId { get; init; }
        public string? ActivityName { get; init; }
    }
}
