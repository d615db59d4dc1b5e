/*
 * Contract for turning a stored 3.0 workflow schema record into a 3.1 update model, or null.
 */
using GalmeRo.Workflows.Contracts.Models.Schemas;
using GalmeRo.Workflows.Core.Data.Models;

namespace GalmeRo.Workflows.Migrator.Converters;

public interface IWorkflow30To31Converter
{
    public WorkflowSchemaModelUpdate? Convert(WorkflowSchema schemaRecord);
}
