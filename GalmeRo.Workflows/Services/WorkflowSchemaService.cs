using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.EventHandling.Abstractions;
using GalmeRo.Workflows.Activities;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Contracts.Models.Presentation;
using GalmeRo.Workflows.Contracts.Models.Schemas;
using GalmeRo.Workflows.Core.Data.Models;
using GalmeRo.Workflows.Core.Exceptions;
using GalmeRo.Workflows.Core.Workflows;
using GalmeRo.Workflows.Services.Contracts;

// ReSharper disable ExplicitCallerInfoArgument

namespace GalmeRo.Workflows.Services;

/// <summary>
/// Provides operations for managing workflow schemas within the system.
/// </summary>
[SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
internal sealed class WorkflowSchemaService(
    IMasterDatabaseFactory        databaseFactory,
    IEncryptionService            encryptionService,
    ILogger<WorkflowSchemaService> logger,
    IMapper                       mapper,
    IAuditHelperService           auditHelperService,
    IWorkflowReferenceService     workflowReferenceService
) : IWorkflowSchemaService
{
    /// <summary>
    /// Retrieves a workflow schema by its unique identifier and maps it to a detailed data model.
    /// </summary>
    /// <param name="id">The unique identifier of the workflow schema.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the workflow details.</returns>
    public async Task<WorkflowDetails> GetByIdAsync(long id)
    {
        // Mapping can fail when the stored activity sequence no longer matches the current models,
        // so AutoMapper failures are turned into SchemaDeserializationException, which carries the
        // schema id and is logged before rethrowing.
        var workflowSchema = await databaseFactory.GetByIdOrThrowAsync<WorkflowSchema>(id);

        try
        {
            return mapper.Map<WorkflowDetails>(workflowSchema);
        }
        catch (AutoMapperMappingException deserialisationException)
        {
            var schemaDeserialisationException = new SchemaDeserializationException(id, deserialisationException);
            logger.LogError(deserialisationException, "{Message}", schemaDeserialisationException.Message);
            throw schemaDeserialisationException;
        }
    }

    /// <summary>
    /// Asynchronously retrieves the base information of a workflow schema by its unique identifier.
    /// </summary>
    /// <param name="id">The unique identifier of the workflow schema.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the base information of the workflow schema.</returns>
    public async Task<WorkflowBaseInfo> GetBaseInfoByIdAsync(long id)
    {
        var workflowSchema = await databaseFactory.QuerySingleOrThrowAsync<WorkflowSchema>(
            async query => await query.FirstAsync(
                x => x.Id == id && !x.IsDeleted
            )
        );
        return mapper.Map<WorkflowBaseInfo>(workflowSchema);
    }

    /// <summary>
    /// Asynchronously retrieves a list of workflow schemas.
    /// </summary>
    /// <param name="accessGroupId">Access group for filtering suitable workflows; use null to include all groups</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains a list of workflow schemas with their basic information.</returns>
    public async Task<List<WorkflowListItem>> ListAsync(long? accessGroupId = null)
    {
        var workflowSchemas = await databaseFactory.QueryAsync<WorkflowSchema, List<WorkflowSchema>>(
            async query => await query.Where(x => !x.IsDeleted
             && (!accessGroupId.HasValue ||  x.AccessGroupId == accessGroupId)
             )
                .ToListAsync()
        );
        
        return mapper.Map<List<WorkflowListItem>>(workflowSchemas);
    }

    /// <summary>
    /// Asynchronously creates an empty workflow schema with a single Start activity.
    /// </summary>
    /// <param name="name">The name of the workflow schema.</param>
    /// <param name="description">The optional description of the workflow schema.</param>
    /// <param name="accessGroupId">The access group ID, or null if access rights are not used.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the unique identifier of the created workflow schema.</returns>
    public async Task<long> CreateEmptyAsync(string name, string? description, long? accessGroupId)
    {
        var model = new WorkflowSchemaModelCreate
        {
            Name        = name,
            Description = description,
            ActivitySequence = new ActivitySequenceModel()
            {
                Activities = new List<ActivityModel>
                {
                    new ActivityModel
                    {
                        // A fresh id is needed because later result references and encryption
                        // matching key on activity ids.
                        Id         = Guid.NewGuid(),
                        Name       = "Start",
                        UniqueName = typeof(StartActivity).FullName!,
                        Parameters = []
                    }
                },
                Connections = []
            },
            AccessGroupId = accessGroupId,
        };
        // Goes through the normal create path, so the start activity gets the same encryption and
        // reference extraction. With no parameters, both have nothing to do.
        return await CreateAsync(model);
    }

    /// <summary>
    /// Creates a new workflow schema and saves it to the database.
    /// </summary>
    /// <param name="model">The model containing the properties of the workflow schema to be created.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the unique identifier of the created workflow schema.</returns>
    public async Task<long> CreateAsync(WorkflowSchemaModelCreate model)
    {
        // Secure values are encrypted before the transaction opens, so the encryption calls do not
        // hold a database transaction open. Every secure value of a new schema is treated as plain
        // text.
        await EncryptSecureDataAsync(model.ActivitySequence.Activities);

        return await databaseFactory.RunInTransactionAsync(async database =>
        {
            var workflow = new WorkflowSchema(model);
            
            database.Insert(workflow);
            // Saves without committing so the database assigns workflow.Id. The references built
            // on the next line need that id, and it must be set before the final commit.
            await database.SaveChangesWithoutTransactionCommitAsync();

            database.InsertRange(workflowReferenceService.ExtractParameters(model.ActivitySequence, workflow.Id).ToList());
            
            // The schema row and its references are committed together, so a failure leaves
            // neither.
            await database.CommitAsync();

            logger.LogInformation("Workflow schema successfully created. ID: {WorkflowId}", workflow.Id);
            // The audit record is written after the commit and is not part of that unit.
            await auditHelperService.AddAuditRecord(
                Common.Models.Enums.LoggableAction.Create,
                Sections.WorkflowSchemas.ToString(),
                workflow.Id,
                "WorkflowSchemas item was created successfully. " + auditHelperService.GetSelectedGroupString(workflow.AccessGroup),
                workflow.Name
            );

            return workflow.Id;
        });
    }

    /// <summary>
    /// Updates an existing workflow schema with new data or creates a new one if it does not exist in the database.
    /// </summary>
    /// <param name="model">The updated workflow schema data.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the unique identifier of the updated or created workflow schema.</returns>
    public async Task<long> UpdateAsync(WorkflowSchemaModelUpdate model)
    {
        // Runs before encryption and before the transaction, so a bad reference throws
        // WorkflowBuildingException with nothing written.
        ValidateActivityResultReferences(model.Id, model.ActivitySequence);

        // Loading and comparing the stored schema is only worth doing when some activity has a
        // secure parameter. Without any, the model is saved as it arrives.
        if (model.ActivitySequence.Activities.Any(x => x.Parameters.Any(p => p is ActivityParameter.SecureTextParameter)))
        {
            await EncryptSecureDataAsync(model);
        }

        return await databaseFactory.RunInTransactionAsync(async database =>
        {
            var workflow = await database.FindOrThrowAsync<WorkflowSchema>(
                predicate: x => x.Id == model.Id,
                include: QueryInclude<WorkflowSchema>.Define(x => x
                    .Include(i => i.WorkflowParameterSourceReferences))
            );

            // Recomputes the full set of work sources this sequence uses, keyed by source id and
            // source type.
            var parameterSourceReferences = workflowReferenceService.ExtractParameters(model.ActivitySequence, workflow.Id);

            // The stored set is synced to the new set without clearing it. For example, stored {A,
            // B} and new {B, C} removes A and inserts C, and B stays untouched.
            var toRemove = workflow.WorkflowParameterSourceReferences
                .Where(p => !parameterSourceReferences.Any(s => s.ParameterSourceId == p.ParameterSourceId && s.ParameterSourceType == p.ParameterSourceType))
                .ToList();
            
            database.RemoveRange(toRemove);

            var toInsert = parameterSourceReferences
                .Except(workflow.WorkflowParameterSourceReferences, new WorkflowParameterSourceReferenceEqualityComparer())
                .ToList();

            database.InsertRange(toInsert);

            // The old group is read from the loaded entity before Update runs, so the change text
            // compares the previous group with the requested one.
            var updatedAccessGroup = await auditHelperService.GetAccessGroupAsync(model.AccessGroupId);
            var groupChangesString = auditHelperService.GetChangesString(
                oldGroup: workflow.AccessGroup,
                newGroup: updatedAccessGroup
            );
            
            // Update is called after the reference diff and the audit text are built, because
            // those need the entity's state before the edit.
            workflow.Update(model);
            
            await database.CommitAsync();
            
            var message = "WorkflowSchemas was edited successfully. "
                          + groupChangesString
                          + auditHelperService.GetSelectedGroupString(updatedAccessGroup);
            
            await auditHelperService.AddAuditRecord(
                Common.Models.Enums.LoggableAction.Update,
                Sections.WorkflowSchemas.ToString(),
                workflow.Id,
                message,
                workflow.Name
            );
            
            logger.LogInformation("Workflow schema successfully updated. ID: {WorkflowId}", workflow.Id);

            return workflow.Id;
        });
    }

    /// <summary>
    /// Updates a previously migrated workflow schema without validating activity result references.
    /// </summary>
    /// <param name="model">The updated workflow schema data.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the unique identifier of the updated workflow schema.</returns>
    public async Task<long> UpdateMigratedAsync(WorkflowSchemaModelUpdate model)
    {
        return await databaseFactory.RunInTransactionAsync(async database =>
        {
            var workflow = await database.FindOrThrowAsync<WorkflowSchema>(
                predicate: x => x.Id == model.Id,
                include: QueryInclude<WorkflowSchema>.Define(x => x
                    .Include(i => i.WorkflowParameterSourceReferences))
            );

            // Same reference sync as in UpdateAsync. Result references are not validated and
            // secure values are not encrypted, so the model is stored as given.
            var parameterSourceReferences = workflowReferenceService.ExtractParameters(model.ActivitySequence, workflow.Id);

            var toRemove = workflow.WorkflowParameterSourceReferences
                .Where(p => !parameterSourceReferences.Any(s => s.ParameterSourceId == p.ParameterSourceId && s.ParameterSourceType == p.ParameterSourceType))
                .ToList();
            
            database.RemoveRange(toRemove);

            var toInsert = parameterSourceReferences
                .Except(workflow.WorkflowParameterSourceReferences, new WorkflowParameterSourceReferenceEqualityComparer())
                .ToList();

            database.InsertRange(toInsert);

            workflow.Update(model);
            
            await database.CommitAsync();
            
            await auditHelperService.AddAuditRecord(
                Common.Models.Enums.LoggableAction.Update,
                Sections.WorkflowSchemas.ToString(),
                workflow.Id,
                "WorkflowSchemas was edited successfully.",
                workflow.Name
            );
            
            logger.LogInformation("Workflow schema successfully updated. ID: {WorkflowId}", workflow.Id);

            return workflow.Id;
        });
    }

    /// <summary>
    /// Deletes a workflow schema by its unique identifier and logs the corresponding audit operation.
    /// </summary>
    /// <param name="id">The unique identifier of the workflow schema to delete.</param>
    /// <returns>A task that represents the asynchronous delete operation.</returns>
    public async Task DeleteAsync(long id)
    {
        await databaseFactory.RunInTransactionAsync(async database =>
        {
            var workflow = await database.FindOrThrowAsync<WorkflowSchema>(
                predicate: x => x.Id == id
            );
            
            // The schema and all of its references are removed in the same commit.
            database.Remove(workflow);

            var categoryReferences = await database.FindAll<WorkflowParameterSourceReference>(
                predicate: x => x.WorkflowSchemaId == id
            ).ToListAsync();
            
            database.RemoveRange(categoryReferences);
            
            await database.CommitAsync();

            // The audit name is empty because the removed entity's name is not read here.
            await auditHelperService.AddAuditRecord(
                Common.Models.Enums.LoggableAction.Delete,
                Sections.WorkflowSchemas.ToString(),
                id,
                "WorkflowSchemas item was deleted successfully",
                ""
            );
            
            logger.LogInformation("Workflow schema successfully deleted. ID: {WorkflowId}", id);
        });
    }

    /// <summary>
    /// Checks whether a workflow schema with the given ID exists.
    /// </summary>
    /// <param name="id">The unique identifier of the workflow schema.</param>
    /// <returns>True if the schema exists, otherwise false.</returns>
    public async Task<bool> CheckIfExistsAsync(long id)
    {
        // Soft-deleted schemas count as absent.
        return await databaseFactory.HasAnyAsync<WorkflowSchema>(x => x.Id == id && !x.IsDeleted);
    }

    /// <summary>
    /// Asynchronously retrieves the workflow schemas that reference a specified work definition.
    /// </summary>
    /// <param name="workDefinitionId">The unique identifier of the work definition used to filter the workflow schemas.</param>
    /// <returns>A task that represents the asynchronous operation. The task result maps the identifiers of the matching workflow schemas to their names.</returns>
    public async Task<Dictionary<long, string>> ListSchemasByWorkDefinitionIdAsync(long workDefinitionId)
    {
        // ToDictionaryAsync throws on a duplicate key, so each schema may reference a given work
        // definition only once for this to succeed.
        return await databaseFactory.QueryAsync<WorkflowParameterSourceReference, Dictionary<long, string>>(
            references => references.Where(x => x.ParameterSourceId == workDefinitionId
                                                && x.ParameterSourceType ==
                                                ParameterSourceTypes.WorkDefinition)
                .ToDictionaryAsync(
                    k => k.WorkflowSchemaId,
                    v => v.WorkflowSchema.Name
                ),
            include: QueryInclude<WorkflowParameterSourceReference>.Define(x =>
                x.Include(i => i.WorkflowSchema))
        );
    }
    
    
    /// <summary>
    /// Verifies that every activity result referenced by a workflow parameter exists in the activity sequence.
    /// </summary>
    private void ValidateActivityResultReferences(long schemaId, ActivitySequenceModel activitySequence)
    {
        // ToDictionary throws if two activities share an Id, so duplicate activity ids fail here
        // before any reference is checked. An empty activity list gives an empty map and nothing
        // to check.
        var producedResults = activitySequence.Activities.ToDictionary(
            a => a.Id,
            a => a.Results.Select(r => r.Name).ToHashSet()
        );

        foreach (var activity in activitySequence.Activities)
        {
            foreach (var parameter in activity.Parameters)
            {
                // Only these three parameter kinds can point at another activity's result. A
                // multisource parameter counts only when its source type is ActivityResult. Every
                // other parameter yields null and is skipped.
                var resultReference = parameter switch
                {
                    ActivityParameter.ActivityResultPropParameter r                                                                           => r.Value,
                    ActivityParameter.MultisourceParameter { SourceType: ParameterSourceTypes.ActivityResult } multiSource                    => multiSource.ActivityResult,
                    ActivityParameter.ConditionParameter condition                                                                            => condition.ActivityResult,
                    _                                                                                                                         => null
                };

                if (resultReference is null)
                    continue;

                // Both the producing activity and the result name must exist. For example, a
                // reference to result "Total" of activity X fails if X is absent or X produces
                // only "Sum".
                if (!producedResults.TryGetValue(resultReference.ActivityId, out var results) || !results.Contains(resultReference.ResultName))
                {
                    throw new WorkflowBuildingException(schemaId,
                        $"Parameter '{parameter.Name}' in activity '{activity.Name}' references a non-existent result " +
                        $"'{resultReference.ResultName}' of activity '{resultReference.ActivityId}'.");
                }
            }
        }
    }

    /// <summary>
    /// Encrypts the secure properties of workflow sent from view.
    /// </summary>
    /// <param name="model">The workflow schema data to be created or updated.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains workflow model with encrypted secure properties.</returns>
    private async Task<WorkflowSchemaModelUpdate> EncryptSecureDataAsync(WorkflowSchemaModelUpdate model)
    {
        // Loads the stored schema, whose secure values are already encrypted. If the schema cannot
        // be read, this throws before the update transaction starts.
        var existingWorkflow = await GetByIdAsync(model.Id);

        var justAddedActivities = model.ActivitySequence.Activities.ExceptBy(
            existingWorkflow.ActivitySequence.Activities.Select(a => a.Id),
            x => x.Id
        ).ToList();

        var existingActivities = model.ActivitySequence.Activities.IntersectBy(
            existingWorkflow.ActivitySequence.Activities.Select(a => a.Id),
            x => x.Id
        ).ToList();

        // Pairs each stored secure parameter with the incoming one that has the same activity id
        // and parameter name. When nothing matches, FirstOrDefault yields a default tuple, so
        // Incoming becomes null and that pair is skipped below.
        var secureParameters = existingWorkflow.ActivitySequence.Activities
            .SelectMany(x => x.Parameters.Where(p => p is ActivityParameter.SecureTextParameter).Select(y => (x, y)))
            .GroupJoin(
                existingActivities
                    .SelectMany(x => x.Parameters.Where(p => p is ActivityParameter.SecureTextParameter).Select(y => (x, y))),
                existingSecureParameters => new { existingSecureParameters.x.Id, existingSecureParameters.y.Name },
                incomingSecureParameters => new { incomingSecureParameters.x.Id, incomingSecureParameters.y.Name },
                (existingSecureParameters, incomingMatches) => new
                {
                    ActivityId    = existingSecureParameters.x.Id,
                    ExistingValue = (existingSecureParameters.y as ActivityParameter.SecureTextParameter)!.Value,
                    Incoming      = incomingMatches.FirstOrDefault().y as ActivityParameter.SecureTextParameter
                }
            );
        
        foreach (var secureParameter in secureParameters)
        {
            // An incoming value equal to the stored one is the ciphertext sent back unchanged, so
            // it is left alone. Encrypting it again would wrap ciphertext inside ciphertext. Only
            // values that differ are treated as new plain text.
            if (secureParameter.Incoming is not null && secureParameter.ExistingValue != secureParameter.Incoming.Value)
            {
                // Writes the result into the incoming model's parameter object, so the caller's
                // model is changed in place. The return value is only a convenience.
                secureParameter.Incoming.Value = await encryptionService.EncryptValue(secureParameter.Incoming.Value);
            }
        }
        
        // Secure parameters of stored activities that have no stored counterpart with the same
        // name have no previous value to compare against, so they are encrypted as plain text.
        var storedSecureKeys = existingWorkflow.ActivitySequence.Activities
            .SelectMany(x => x.Parameters.Where(p => p is ActivityParameter.SecureTextParameter).Select(y => (x.Id, y.Name)))
            .ToHashSet();

        var justAddedSecureParameters = existingActivities
            .SelectMany(x => x.Parameters.OfType<ActivityParameter.SecureTextParameter>()
                .Where(p => !storedSecureKeys.Contains((x.Id, p.Name))))
            .ToList();

        foreach (var justAddedSecureParameter in justAddedSecureParameters)
        {
            justAddedSecureParameter.Value = await encryptionService.EncryptValue(justAddedSecureParameter.Value);
        }

        // Activities whose ids are not in the stored schema have no previous values to compare
        // against, so all of their secure parameters are encrypted.
        await EncryptSecureDataAsync(justAddedActivities);

        return model;
    }
    
    /// <summary>
    /// Encrypts the secure properties of activities within a workflow schema model.
    /// </summary>
    /// <param name="activities">Activities from the new workflow model.</param>
    /// <returns>A task representing the asynchronous operation. The task result contains the activities with encrypted secure properties.</returns>
    private async Task<List<ActivityModel>> EncryptSecureDataAsync(List<ActivityModel> activities)
    {
        var secureParameters = activities.SelectMany(x => x.Parameters)
            .Where(x => x is ActivityParameter.SecureTextParameter)
            .Cast<ActivityParameter.SecureTextParameter>();
        
        foreach (var secureParameter in secureParameters)
        {
            secureParameter.Value = await encryptionService.EncryptValue(secureParameter.Value);
        }

        return activities;
    }
}
