/*
 * Groups a v1 sequence's activity models with the connections between them, as settable lists.
 */
using System.Text.Json.Serialization;
using GalmeRo.Workflows.Contracts.Models;

namespace GalmeRo.Workflows.Migrator.Models;

public sealed record ActivitySequenceModel_v1
{
    public List<ActivityModel_v1> Activities { get; set; }

    public List<ActivityConnectionModel> Connections { get; set; }
}
