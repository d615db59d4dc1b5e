namespace GalmeRo.BusinessLogic.Abstractions.Models.Agent;

/// <summary>Operation result for updating an agent.</summary>
public sealed class AgentUpdateResult
{
    /// <summary>Gets the identifier of the updated agent.</summary>
    public long Id { get; set; }
}
