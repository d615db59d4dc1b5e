/*
 * Collects what a work definition is linked to, as id-to-name maps of workflow schemas, schedulers
 * and event subscriptions, plus whether it has a queue.
 */
using System.Collections.Generic;
using System.Linq;

namespace GalmeRo.BusinessLogic.Abstractions.Models.WorkDefinitions;

public sealed record WorkDefinitionUpdateResult
{
    public bool HasQueue { get; set; }

    public Dictionary<long, string> WorkflowSchemas { get; set; } = new();
    public Dictionary<long, string> Schedulers { get; set; } = new();
    public Dictionary<long, string> EventSubscriptions { get; set; } = new();

    /// <summary>
    /// True when any of the three maps has an entry; HasQueue is not counted.
    /// </summary>
    public bool HasAnyDependencies =>
        WorkflowSchemas.Any() || Schedulers.Any() || EventSubscriptions.Any();
}
