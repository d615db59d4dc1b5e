/*
 * Persistence contract for the migration: create and update schema records, each call returning a
 * long, and list the stored schemas that are in the 3.0 and 3.1 formats.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalmeRo.Workflows.Contracts.Models.Schemas;
using GalmeRo.Workflows.Core.Data.Models;

namespace GalmeRo.Workflows.Migrator.Workflows;

public interface IWorkflowDataService
{
    Task<long> CreateWorkflowSchemaAsync(WorkflowSchemaModelCreate model);

    Task<long> UpdateWorkflowSchemaAsync(WorkflowSchemaModelUpdate model);

    Task<long> UpdateMigratedWorkflowSchemaAsync(WorkflowSchemaModelUpdate model);

    Task<List<WorkflowSchema>> ListWorkflow30SchemasAsync();

    Task<List<WorkflowSchema>> ListWorkflow31SchemasAsync();
}
