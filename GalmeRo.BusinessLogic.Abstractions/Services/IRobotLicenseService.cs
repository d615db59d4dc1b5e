using GalmeRo.Common.Attributes;
using GalmeRo.Common.Models.Entities;
using GalmeRo.BusinessLogic.Abstractions.Models.RobotLicenses;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

/// <summary>
/// Service for managing robot licenses within an organization.
/// </summary>
[MasterService]
public interface IRobotLicenseService
{
    /// <summary>
    /// Retrieves a robot license by its unique identifier.
    /// </summary>
    /// <param name="id">The unique identifier of the robot license.</param>
    /// <returns>The robot license associated with the specified identifier, or <c>null</c> if not found.</returns>
    Task<RobotLicense?> GetByIdAsync(int id);
    
    /// <summary>
    /// Checks if a license with the specified license UID exists.
    /// </summary>
    /// <param name="licenseUid">The unique license identifier to check.</param>
    /// <returns>True if a license with the specified UID exists, false otherwise.</returns>
    Task<bool> CheckLicenseUidExistsAsync(string licenseUid);
    
    /// <summary>
    /// Generates a unique license name by finding the next available number in a series.
    /// </summary>
    /// <param name="series">The series prefix for license names.</param>
    /// <param name="startSuffix">The starting suffix number for the series.</param>
    /// <returns>The next available unique number in the series.</returns>
    Task<int> GetUniqueLicenseNameAsync(string series, int startSuffix);
    
    /// <summary>
    /// Adds one or more robot licenses to the system.
    /// </summary>
    /// <param name="licenses">The list of robot license models to add.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    Task AddAsync(List<RobotLicenseModel> licenses);

    /// <summary>
    /// Updates an existing robot license with new information.
    /// </summary>
    /// <param name="model">The robot license model containing updated information.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    Task UpdateAsync(RobotLicenseModel model);

    /// <summary>
    /// Deletes a robot license from the system.
    /// </summary>
    /// <param name="id">The unique identifier of the robot license to delete.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    Task DeleteAsync(int id);

    /// <summary>
    /// Deletes multiple robot licenses from the system in a single operation.
    /// </summary>
    /// <param name="ids">The collection of robot license identifiers to delete.</param>
    /// <returns>Dictionary containing the status for each deleted license. The first Item1 indicates if the license was deleted. The second Item2 indicates whether the license name. The third Item3 indicates whether the robot related to license. The fourth Item4 indicates whether the license was floating.</returns>
    Task<Dictionary<int, (bool isDeleted, string name, string? robotName, bool isFloating)>> BulkDeleteAsync(IEnumerable<int> ids);
}
