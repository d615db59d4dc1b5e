/*
 * Bundles one workflow graph: its activities, the connections between them and sequence-level
 * parameters, all starting as empty lists.
 */
using GalmeRo.Workflows.Contracts.Models.Parameters;

namespace GalmeRo.Workflows.Contracts.Models;

public sealed record ActivitySequenceModel
{
    public ActivitySequenceModel()
    {
        Activities = [];
        Connections = [];
        Parameters = [];
    }

    public List<ActivityModel> Activities { get; set; }
    public List<ActivityConnectionModel> Connections { get; set; }
    public List<ActivityParameter> Parameters { get; set; }
}
