using GalmeRo.Workflows.Contracts.Models.Schemas;
using GalmeRo.Workflows.Core.Data.Models;

namespace GalmeRo.Workflows.Migrator.Converters;

/// <summary>
/// Returns null when the record has no schema text or no activity needed a new parameter, so
/// callers should skip saving in that case.
/// </summary>
public interface IWorkflow31To32Converter
{
    /// <summary>
    /// Converts a 3.1 workflow schema to the 3.2 format, injecting mail account parameters
    /// into activities that require them.
    /// </summary>
    /// <param name="defaultMailAccountId">
    /// MailAccountId to embed as the parameter value. Pass null to leave the value unspecified.
    /// </param>
    public WorkflowSchemaModelUpdate? Convert(WorkflowSchema schemaRecord, long? defaultMailAccountId);
}
