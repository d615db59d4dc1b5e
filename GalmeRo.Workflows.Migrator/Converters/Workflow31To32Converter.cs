/*
 * Upgrades a 3.1 schema to 3.2 by making sure email-related activities carry a required mail
 * account selector parameter. EmailMonitoring activities get RecipientMailAccountId, and
 * Confirmation and SendEmail activities get SenderMailAccountId, but only when a parameter of that
 * name is missing. The sequence is changed in place and returned only if something was added;
 * otherwise the result is null, so unchanged records can be skipped.
 */
using System;
using System.Linq;
using GalmeRo.Workflows.Activities;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using static GalmeRo.Workflows.Contracts.Models.Parameters.SelectorData;
using GalmeRo.Workflows.Contracts.Models.Schemas;
using GalmeRo.Workflows.Core.Data.Models;
using GalmeRo.Workflows.Core.Data.Serializers;

namespace GalmeRo.Workflows.Migrator.Converters;

internal sealed class Workflow31To32Converter : IWorkflow31To32Converter
{
    /// <summary>
    /// Cached full type names, matched against each activity's UniqueName, which holds names in
    /// this same full form.
    /// </summary>
    private static readonly string EmailMonitoringActivityName = typeof(EmailMonitoringActivity).FullName!;
    private static readonly string ConfirmationActivityName = typeof(ConfirmationActivity).FullName!;
    private static readonly string SendEmailActivityName = typeof(SendEmailActivity).FullName!;

    public WorkflowSchemaModelUpdate? Convert(WorkflowSchema schemaRecord, long? defaultMailAccountId)
    {
        if (schemaRecord.Schema == null)
        {
            return null;
        }

        var activitySequence = WorkflowSchemaSerializer.Deserialize(schemaRecord.Schema);
        var hasChanges = false;

        foreach (var activity in activitySequence.Activities)
        {
            if (activity.UniqueName == EmailMonitoringActivityName)
            {
                // The call comes before "|| hasChanges" on purpose. Reversed, short-circuiting
                // would skip adding parameters to every activity after the first change.
                hasChanges = AddMailAccountParameterIfMissing(
                    activity,
                    "RecipientMailAccountId",
                    ParameterSourceTypes.MailAccount,
                    defaultMailAccountId) || hasChanges;
            }
            else if (activity.UniqueName == ConfirmationActivityName)
            {
                hasChanges = AddMailAccountParameterIfMissing(
                    activity,
                    "SenderMailAccountId",
                    ParameterSourceTypes.MailAccount,
                    defaultMailAccountId) || hasChanges;
            }
            else if (activity.UniqueName == SendEmailActivityName)
            {
                hasChanges = AddMailAccountParameterIfMissing(
                    activity,
                    "SenderMailAccountId",
                    ParameterSourceTypes.MailAccount,
                    defaultMailAccountId) || hasChanges;
            }
        }

        // Null means the record is already in 3.2 shape, or contains no email activities.
        if (!hasChanges)
        {
            return null;
        }

        return new WorkflowSchemaModelUpdate
        {
            Id = schemaRecord.Id,
            AccessGroupId = schemaRecord.AccessGroupId,
            Name = schemaRecord.Name,
            Description = schemaRecord.Description,
            LastStatus = schemaRecord.LastStatus,
            ActivitySequence = activitySequence,
        };
    }

    private static bool AddMailAccountParameterIfMissing(
        ActivityModel activity,
        string parameterName,
        ParameterSourceTypes sourceType,
        long? defaultMailAccountId)
    {
        // The match is by name only, whatever the existing parameter's type or value. This makes a
        // rerun harmless: the second pass finds the parameter and reports no change.
        if (activity.Parameters.Any(p => p.Name == parameterName))
        {
            return false;
        }

        // A fresh Guid identifies the parameter. With no default account, Value stays null,
        // leaving a required selector unset until someone fills it in.
        var parameter = new ActivityParameter.SelectorParameter<LongData>(
            Name: parameterName,
            IsRequired: true,
            SourceType: sourceType,
            AllowClear: false,
            AllowCustomText: false)
        {
            Id = Guid.NewGuid(),
            Value = defaultMailAccountId.HasValue ? new LongData(defaultMailAccountId.Value) : null,
            DisplayOnBlock = true,
            DisplayNameAsIs = false,
        };

        // Inserting at index 0 puts the account selector first in the list. It also mutates the
        // activity inside activitySequence, which is the object returned.
        activity.Parameters.Insert(0, parameter);

        return true;
    }
}
