using Newtonsoft.Json;
using GalmeRo.Workflows.Contracts.Models;

namespace GalmeRo.Workflows.Core.Data.Serializers;

/// <summary>
/// JSON form of a workflow schema (the activity sequence stored in WorkflowSchema.Schema), with
/// parameters written as by <see cref="ActivityParametersSerializer"/>.
/// </summary>
public static class WorkflowSchemaSerializer
{
    public static string Serialize(ActivitySequenceModel? activitySequence)
        => JsonConvert.SerializeObject(activitySequence, typeof(ActivitySequenceModel), ActivityParametersSerializer.Settings);

    public static ActivitySequenceModel Deserialize(string schema)
        => JsonConvert.DeserializeObject<ActivitySequenceModel>(schema, ActivityParametersSerializer.Settings)!;
}
