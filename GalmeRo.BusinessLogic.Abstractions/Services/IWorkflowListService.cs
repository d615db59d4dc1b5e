/*
 * Declares the workflow schema operations: paged listing and streaming, loading edit and base-info
 * models, creating, updating and deleting, running and stopping, and checks for existence,
 * dependent schedulers and start requests. Every single-schema call names its schema by a long
 * workflowSchemaId. RunWorkflowAsync and ValidateWorkflowStartRequestAsync take the same schema id
 * and ActivityParameter list, so a start request can be validated in the same form in which it is
 * run.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.Workflows;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Filters.Workflows;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.ViewModels.Lists;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Contracts.Models;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface IWorkflowListService
{
    Task<ListItemsResult<WorkflowListItem>>     ListAsync(WorkflowListFilter filter, 
                                                          ListSortingModel[] sorters,
                                                          int skip, int take);

    IAsyncEnumerable<WorkflowListItem>          StreamAsync(WorkflowListFilter filter,
                                                            ListSortingModel[] sorters);

    Task<WorkflowModelEdit>                     GetByIdAsync(long workflowSchemaId);

    /// <summary>
    /// Returns a WorkflowModelDelete, a different model from the WorkflowModelEdit that
    /// GetByIdAsync returns.
    /// </summary>
    Task<WorkflowModelDelete>                   GetBaseInfoByIdAsync(long workflowSchemaId);

    /// <summary>
    /// Both create methods take a WorkflowModelNew and return a nullable id, so callers have to
    /// handle a null result. UpdateAsync returns a non-nullable id.
    /// </summary>
    Task<long?>                                 CreateAsync(WorkflowModelNew model);

    Task<long?>                                 CreateEmptyAsync(WorkflowModelNew model);

    Task<long>                                  UpdateAsync(WorkflowModelEdit model);

    Task                                        DeleteByIdAsync(long workflowSchemaId);

    /// <summary>
    /// This is the only method here that takes a CancellationToken, and the token is required.
    /// </summary>
    Task                                        RunWorkflowAsync(long workflowSchemaId,
                                                                 WorkflowStartTypes startType,
                                                                 List<ActivityParameter> parameters,
                                                                 CancellationToken cancellationToken);

    Task<List<ActivityDefinition>>              ListActivityDefinitionsAsync();
    /// <summary>
    /// cancellationTokenRequired is a flag, not a token, and it defaults to true.
    /// </summary>
    Task                                        StopWorkflowAsync(long workflowSchemaId, bool cancellationTokenRequired = true);

    Task<bool>                                  CheckIfExistsAsync(long workflowSchemaId);

    Task<Dictionary<long, string>>              GetDependentSchedulersOfWorkflowAsync(long workflowSchemaId);

    /// <summary>
    /// accessGroupId is optional and defaults to null.
    /// </summary>
    Task<List<IdTitlePair>>                     ListAllWorkflowsAsync(long? accessGroupId = null);
    Task                                        ValidateWorkflowStartRequestAsync(long workflowSchemaId, List<ActivityParameter> parameters);
}
