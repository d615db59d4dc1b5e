/*
 * Declares one async fetch of a WorkDefinition by id for execution.
 */
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Abstractions.Services.Bll
{
	public interface IWorkDefinitionsService
	{
        Task<WorkDefinition> GetForExecutionAsync(long id);
    }
}
