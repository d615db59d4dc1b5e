/*
 * Upgrades a stored 3.0 workflow schema to the 3.1 model by parsing its JSON with Newtonsoft into
 * the v1 sequence model and rebuilding it. Workflow30To31Converter copies the record's identity
 * and metadata, then passes the parsed sequence to ActivitySequence30to31Converter. That class
 * keeps connections as they are and converts each activity through the nested
 * Activity30to31Converter. Each activity's v1 enum type becomes a unique name, the full .NET type
 * name of the matching activity class. The same enum value drives parameter conversion in
 * ActivityParameter30to31Converter. Each level creates the converter for the next level fresh on
 * every call.
 */
using System.Linq;
using Newtonsoft.Json;
using GalmeRo.Workflows.Activities;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Schemas;
using GalmeRo.Workflows.Core.Data.Models;
using GalmeRo.Workflows.Migrator.Models;

namespace GalmeRo.Workflows.Migrator.Converters;

internal sealed class Workflow30To31Converter : IWorkflow30To31Converter
{
    public WorkflowSchemaModelUpdate? Convert(WorkflowSchema schemaRecord)
    {
        var activitySequenceConverter = new ActivitySequence30to31Converter();

        // Stays null when the record has no schema text or the JSON deserializes to null, such as
        // the literal "null", so the caller gets no update for that record.
        WorkflowSchemaModelUpdate? model = null;
        if (schemaRecord.Schema != null)
        {
            var sequenceModel_V1 = JsonConvert.DeserializeObject<ActivitySequenceModel_v1>(schemaRecord.Schema);

            if (sequenceModel_V1 != null)
            {
                model = new WorkflowSchemaModelUpdate();
                model.Id = schemaRecord.Id;
                model.AccessGroupId = schemaRecord.AccessGroupId;
                model.Name = schemaRecord.Name;
                model.Description = schemaRecord.Description;
                model.LastStatus = schemaRecord.LastStatus;
                // Any activity whose type has no mapping throws NotImplementedException here,
                // which aborts the whole record rather than skipping that activity.
                model.ActivitySequence = activitySequenceConverter.Convert(sequenceModel_V1);
            }
        }

        return model;
    }
}

internal sealed class ActivitySequence30to31Converter
{
    public ActivitySequenceModel Convert(ActivitySequenceModel_v1 sequenceModel_V1)
    {
        var activityConverter = new Activity30to31Converter();
        // Connections carry over unchanged. Only activities differ between the two formats.
        return new ActivitySequenceModel
        {
            Connections = sequenceModel_V1.Connections,
            Activities = sequenceModel_V1.Activities.Select(x =>
            {
                // ToList runs the conversion eagerly, so a mapping failure surfaces inside this
                // call instead of later when the list is read.
                return activityConverter.Convert(x);
            }).ToList()
        };
    }

    private sealed class Activity30to31Converter
    {
        public ActivityModel Convert(ActivityModel_v1 activityModel_V1)
        {
            var parameterConverter = new ActivityParameter30to31Converter();
            // The v1 Type is read twice, once to pick the unique name and once to choose how the
            // parameters are converted.
            return new ActivityModel
            {
                Id = activityModel_V1.Id,
                Name = activityModel_V1.Name,
                UniqueName = MapUniqueName(activityModel_V1.Type),
                Description = activityModel_V1.Description,
                Metadata = activityModel_V1.Metadata,
                Results = activityModel_V1.Results,
                Parameters = parameterConverter.Convert(activityModel_V1.Type, activityModel_V1.Parameters),
            };
        }

        /// <summary>
        /// Undefined and Custom have no case and fall to the throwing arm. For example, Wait maps
        /// to the namespace-qualified name of WaitActivity, which is the form the 3.1→3.2 converter
        /// compares against.
        /// </summary>
        public static string MapUniqueName(ActivityTypes_v1 activityType)
            => activityType switch
            {
                ActivityTypes_v1.Start => typeof(StartActivity).FullName!,
                ActivityTypes_v1.CheckWeekMonthDate => typeof(CheckDateActivity).FullName!,
                ActivityTypes_v1.Condition => typeof(ConditionActivity).FullName!,
                ActivityTypes_v1.Confirmation => typeof(ConfirmationActivity).FullName!,
                ActivityTypes_v1.Counter => typeof(CounterActivity).FullName!,
                ActivityTypes_v1.EmailMonitoring => typeof(EmailMonitoringActivity).FullName!,
                ActivityTypes_v1.GetKafkaMessage => typeof(GetKafkaMessageActivity).FullName!,
                ActivityTypes_v1.GetQueueElement => typeof(GetQueueElementActivity).FullName!,
                ActivityTypes_v1.GetRabbitMqMessage => typeof(GetRabbitMQMessageActivity).FullName!,
                ActivityTypes_v1.GetTelegramMessages => typeof(GetTgMessagesActivity).FullName!,
                ActivityTypes_v1.HttpRequest => typeof(HttpRequestActivity).FullName!,
                ActivityTypes_v1.ParallelExecution => typeof(ParallelExecutionActivity).FullName!,
                ActivityTypes_v1.ParseDictionary => typeof(ParseDictionaryActivity).FullName!,
                ActivityTypes_v1.PushQueueElement => typeof(PushQueueElementActivity).FullName!,
                ActivityTypes_v1.QueueDistributor => typeof(QueueDistributorActivity).FullName!,
                ActivityTypes_v1.QueueTrigger => typeof(QueueTriggerActivity).FullName!,
                ActivityTypes_v1.SendEmail => typeof(SendEmailActivity).FullName!,
                ActivityTypes_v1.SetCounter => typeof(SetCounterActivity).FullName!,
                ActivityTypes_v1.RunWork => typeof(RunWorkActivity).FullName!,
                ActivityTypes_v1.Wait => typeof(WaitActivity).FullName!,
                _ => throw new System.NotImplementedException()
            };
    }
}
