/*
 * Runs the two bulk workflow schema migrations, 3.0 to 3.1 and 3.1 to 3.2, over schemas read
 * through IWorkflowDataService. Each pass converts the schemas one at a time with the matching
 * converter and saves each converted schema through UpdateMigratedWorkflowSchemaAsync. When one
 * conversion throws, the pass records an audit entry and moves on to the next schema. The 3.1 to
 * 3.2 pass first picks a mail account id to hand to the converter and does nothing when no account
 * qualifies.
 */
using Microsoft.EntityFrameworkCore;
using System.Text;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Workflows.Activities;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Contracts.Models.Schemas;
using GalmeRo.Workflows.Core.Data.Models;
using GalmeRo.Workflows.Migrator.Converters;
using GalmeRo.Workflows.Migrator.Models;
using GalmeRo.Workflows.Migrator.Workflows;

namespace GalmeRo.Workflows.Migrator;

internal sealed class WorkflowMigrator : IWorkflowMigrator
{
    private readonly IWorkflowDataService _workflowDataService;
    private readonly IWorkflow30To31Converter _workflow30To31Converter;
    private readonly IWorkflow31To32Converter _workflow31To32Converter;
    private readonly IAuditHelperService _auditHelperService;
    private readonly IMailAccountListService _mailAccountListService;

    public WorkflowMigrator(
        IWorkflowDataService workflowDataService,
        IWorkflow30To31Converter workflow30To31Converter,
        IWorkflow31To32Converter workflow31To32Converter,
        IAuditHelperService auditHelperService,
        IMailAccountListService mailAccountListService)
    {
        _workflowDataService = workflowDataService;
        _workflow30To31Converter = workflow30To31Converter;
        _workflow31To32Converter = workflow31To32Converter;
        _auditHelperService = auditHelperService;
        _mailAccountListService = mailAccountListService;
    }

    /// <summary>
    /// Only the conversion is guarded, so an exception from the audit call or from the save ends
    /// the whole run, and schemas saved earlier in the loop stay saved.
    /// </summary>
    public async Task MigrateAll_30_31Async()
    {
        var schemas = await _workflowDataService.ListWorkflow30SchemasAsync();

        foreach (var schema in schemas)
        {
            WorkflowSchemaModelUpdate? schema31 = null;

            try
            {
                schema31 = _workflow30To31Converter.Convert(schema);
            }
            catch (Exception)
            {
                await _auditHelperService.AddAuditRecord(LoggableAction.WorkflowSchemaMigrationError, Sections.BasicWorkflows.ToString(),
                    schema.Id, "Migration from 3.0 to 3.1 failed", schema.Name);
            }

            // Migrated schema can be null if the conversion failed
            if (schema31 is not null)
            {
                await _workflowDataService.UpdateMigratedWorkflowSchemaAsync(schema31);
            }
        }
    }

    public async Task MigrateAll_31_32Async()
    {
        // The chosen account is the one with the highest Id among those with IsDefault false; for
        // example, accounts 3 (default), 5 and 7 give 7, and an empty list or a list of only
        // default accounts gives null.
        var mailAccounts = await _mailAccountListService.GetAllAsync();

        // Pick the last added mail account that is not marked as default
        var defaultMailAccount = mailAccounts.OrderByDescending(x => x.Id).FirstOrDefault(p => !p.IsDefault);

        // if default mail account is not set, no workflow will need mail account settings
        if (defaultMailAccount == null)
        {
            // Returning here means that no 3.1 schema is listed, converted or saved in this run.
            return;
        }

        var schemas = await _workflowDataService.ListWorkflow31SchemasAsync();

        foreach (var schema in schemas)
        {
            WorkflowSchemaModelUpdate? updated = null;

            try
            {
                // The same account Id goes to every schema, so all schemas migrated in one run get
                // the same account.
                updated = _workflow31To32Converter.Convert(schema, defaultMailAccount?.Id);
            }
            catch (Exception)
            {
                await _auditHelperService.AddAuditRecord(LoggableAction.WorkflowSchemaMigrationError, Sections.BasicWorkflows.ToString(),
                    schema.Id, "Migration from 3.1 to 3.2 failed", schema.Name);
            }

            // Updated schema can be null if the conversion failed
            if (updated is not null)
            {
                await _workflowDataService.UpdateMigratedWorkflowSchemaAsync(updated);
            }
        }
    }
}
