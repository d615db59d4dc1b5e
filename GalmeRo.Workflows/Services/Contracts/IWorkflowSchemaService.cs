using GalmeRo.Workflows.Contracts.Models.Presentation;
using GalmeRo.Workflows.Contracts.Models.Schemas;

namespace GalmeRo.Workflows.Services.Contracts;
/// <summary>
/// Defines operations for managing workflow schemas, including creation, retrieval, updating, deletion, and listing.
/// </summary>
/// <remarks>Implementations of this interface are expected to provide asynchronous methods for all workflow
/// schema management actions. All methods operate on workflow schemas identified by unique integer IDs. For update and
/// create operations, references to external entities (such as access groups, activity sequences, or queues) must
/// exist in the system; otherwise, exceptions may be thrown. This interface is intended for use in systems that require
/// structured management of workflow definitions, including their associated metadata and references.</remarks>
public interface IWorkflowSchemaService
{
    /// <summary>
    /// Retrieves detailed information about a workflow schema by its unique identifier.
    /// </summary>
    /// <param name="id">The unique identifier of the workflow schema to retrieve details for.</param>
    /// <returns>A task representing the asynchronous operation. The task result contains the <see
    /// cref="WorkflowDetails"/> for the specified workflow schema.</returns>
    Task<WorkflowDetails> GetByIdAsync(long id);
    
    /// <summary>
    /// Retrieves basic information about a workflow schema by its unique identifier.
    /// </summary>
    /// <param name="id">The unique identifier of the workflow schema whose base information is to be retrieved.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains a <see
    /// cref="WorkflowBaseInfo"/> object  with the base information of the specified workflow schema.</returns>
    Task<WorkflowBaseInfo> GetBaseInfoByIdAsync(long id);

    /// <summary>
    /// Retrieves a list of workflow schemas, optionally filtered by access group.
    /// </summary>
    /// <param name="accessGroupId">The identifier of the access group to filter workflows by. If null, returns workflows from all access groups.</param>
    /// <returns>A task representing the asynchronous operation. The task result contains the list of workflow schemas that match the specified filter criteria.</returns>
    Task<List<WorkflowListItem>> ListAsync(long? accessGroupId = null);

    /// <summary>
    /// Create a new workflow schema in database
    /// </summary>
    /// <param name="name"></param>
    /// <param name="description"></param>
    /// <param name="accessGroupId"></param>
    /// <returns></returns>
    Task<long> CreateEmptyAsync(string name, string description, long? accessGroupId);

    /// <summary>
    /// Create a new workflow schema in database from the given model
    /// </summary>
    Task<long> CreateAsync(WorkflowSchemaModelCreate model);
    
    /// <summary>
    /// Update an existing workflow schema in database
    /// Model has to contain all data in _all_ properties
    /// </summary>
    Task<long> UpdateAsync(WorkflowSchemaModelUpdate model);
    
    /// <summary>
    /// Update an existing workflow schema in database migrated from existing motion video source
    /// Model has to contain all data in _all_ properties
    /// </summary>
    Task<long> UpdateMigratedAsync(WorkflowSchemaModelUpdate model);
    
    /// <summary>
    /// Delete a workflow schema in database if it exists
    /// </summary>
    /// <param name="id">workflow schema id</param>
    /// <exception cref="NotFoundException"></exception>
    Task DeleteAsync(long id);
    
    /// <summary>
    /// Retrieves a list of workflow schemas associated with the specified work definition. (The referenced output
    /// queue)
    /// </summary>
    /// <remarks>Only workflow schemas linked to the specified work definition are included in the result.
    /// The returned dictionary contains the identifier and name for each matching workflow schema.</remarks>
    /// <param name="workDefinitionId">The unique identifier of the work definition for which to list associated workflow schemas.</param>
    /// <returns>A task that represents the asynchronous operation. The result contains a dictionary mapping workflow schema
    /// identifiers to their corresponding names. The dictionary will be empty if no workflow schemas are associated with the specified work
    /// definition.</returns>
    Task<Dictionary<long, string>> ListSchemasByWorkDefinitionIdAsync(long workDefinitionId);

    /// <summary>
    /// Checks if a workflow schema exists in database
    /// </summary>
    Task<bool> CheckIfExistsAsync(long id);
}
