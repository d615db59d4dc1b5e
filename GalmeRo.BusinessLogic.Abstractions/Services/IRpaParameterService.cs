using GalmeRo.Common.Attributes;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

/// <summary>
/// Service for managing RPA parameters.
/// </summary>
[MasterService]
public interface IRpaParameterService
{
    /// <summary>
    /// Gets the value of a parameter by its ID.
    /// </summary>
    /// <param name="parameterId">ID of the parameter.</param>
    /// <param name="agentId">ID of the agent with an override. If null, only default value is returned.</param>
    /// <returns>Value of the parameter.</returns>
    Task<string?> GetValueById(long parameterId, long? agentId);
    
    /// <summary>
    /// Gets the value of a parameter by its key.
    /// </summary>
    /// <param name="key">Key of the parameter.</param>
    /// <param name="agentId">ID of the agent with an override. If null, only default value is returned.</param>
    /// <returns>Value of the parameter.</returns>
    Task<string?> GetValueByKey(string key, long? agentId);
    
    /// <summary>
    /// Gets all parameters for the specified access group.
    /// </summary>
    /// <param name="accessGroupName">Access group.</param>
    /// <returns>List of parameters.</returns>
    Task<List<RpaParameter>> ListAsync(string accessGroupName);
    
    /// <summary>
    /// Gets all parameters with given IDs.
    /// </summary>
    /// <param name="parametersIds">List of parameter IDs.</param>
    /// <returns>List of parameters.</returns>
    Task<List<RpaParameter>> ListByIdsArrAsync(List<long> parametersIds);

    /// <summary>
    /// Gets the value of a credential parameter by its id with a resolved password.
    /// </summary>
    /// <param name="parameterId">ID of the credential.</param>
    /// <param name="agentId">ID of the agent with an override. If null, only default value is returned.</param>
    /// <returns>Value of the parameter with a password.</returns>
    Task<string?> GetCredentialById(long parameterId, long? agentId);
    
    /// <summary>
    /// Gets the value of a credential parameter by its key with a resolved password.
    /// </summary>
    /// <param name="key">Key of the parameter.</param>
    /// <param name="agentId">ID of the agent with an override. If null, only default value is returned.</param>
    /// <returns>Value of the parameter with a password.</returns>
    Task<string?> GetCredentialByKey(string key, long? agentId);
    
    /// <summary>
    /// Updates the value of a parameter by its ID.
    /// If the parameter contains a password, the new password will be encoded into its value.
    /// </summary>
    /// <param name="parameterId">ID of the parameter.</param>
    /// <param name="value">Default value of the parameter.</param>
    /// <param name="description">Description of the parameter.</param>
    /// <param name="type">Data type of the parameter.</param>
    /// <returns>Task representing the asynchronous operation.</returns>
    Task UpdateByIdAsync(long parameterId, string value, string? description = null, DataType? type = null);
    
    /// <summary>
    /// Updates the value of a parameter by its key.
    /// If the key doesn't exist, the parameter will be created with given values and access group of currently authorized user.
    /// If the parameter contains a password, the new password will be encoded into its value.
    /// </summary>
    /// <param name="key">Key of the parameter.</param>
    /// <param name="value">Default value of the parameter.</param>
    /// <param name="description">Description of the parameter.</param>
    /// <param name="type">Data type of the parameter.</param>
    /// <returns>Task representing the asynchronous operation.</returns>
    Task UpdateOrCreateByKeyAsync(string key, string value, string? description = null, DataType? type = null);
}
