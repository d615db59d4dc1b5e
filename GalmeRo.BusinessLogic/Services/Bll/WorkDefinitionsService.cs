/*
 * Loads a work definition together with what is needed to run it: its parameters with their RPA
 * and agent parameters, its project and its access group.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Abstractions.Services.Bll;
using GalmeRo.Common.Common;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using System;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Services.Bll
{
    public class WorkDefinitionsService : IWorkDefinitionsService
    {
        private readonly IMasterDatabaseFactory _databaseFactory;

        public WorkDefinitionsService(IMasterDatabaseFactory databaseFactory)
        {
            _databaseFactory = databaseFactory;
        }

        /// <summary>
        /// Returns workDefinition with all records connected to it.
        /// </summary>
        /// <param name="id">id of the record</param>
        /// <returns>Full workDefinition. If not found, NotFoundException is thrown.</returns>
        public async Task<WorkDefinition> GetForExecutionAsync(long id)
        {
            // Runs as the system master user and throws for an unknown id instead of returning
            // null. The ThenInclude chain follows WorkDefinitionParams to RpaParameter to
            // AgentParameter.
            var workDefinition = await _databaseFactory.GetByIdOrThrowAsync(id,
                QueryInclude<WorkDefinition>.Define(
                        d => d.Include(e => e.WorkDefinitionParams)
                                .ThenInclude(e => e.RpaParameter)
                                .ThenInclude(e => e.AgentParameter)
                                .Include(e => e.Project)
                                .Include(e => e.AccessGroup)),
                SystemMasterUser.Create());
            return workDefinition;
        }
    }
}
