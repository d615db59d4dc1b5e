/*
 * Converts a MasterWorkflow into an Elsa Workflow whose root is one Flowchart. Each activity
 * wrapper becomes an ActivityBase through ActivityFactory, and each connection becomes an Elsa
 * connection between those activities on the named ports. The flowchart takes its id from the
 * instance id and carries the schema id and name as custom properties.
 */
using System.Collections.Generic;
using GalmeRo.Workflows.Core.Workflows;
using GalmeRo.Workflows.Elsa.Activities;

using Flowchart = Elsa.Workflows.Activities.Flowchart.Activities.Flowchart;
using Workflow = Elsa.Workflows.Activities.Workflow;

namespace GalmeRo.Workflows.Elsa;

/// <summary>
/// Basic view of elsa translator
/// </summary>
internal class ElsaWorkflowTranslator : IWorkflowTranslator<Workflow>
{
    public Workflow Translate(MasterWorkflow masterWorkflow)
    {
        var activities = new List<ActivityBase>();
        var connections = new List<global::Elsa.Workflows.Activities.Flowchart.Models.Connection>();

        foreach (var wrapper in masterWorkflow.Activities)
        {
            activities.Add(ActivityFactory.CreateActivity(wrapper));
        }

        foreach (var connection in masterWorkflow.Connections)
        {
            // Endpoints are matched by comparing the activity Id strings; a connection naming an
            // activity that is not in the list throws InvalidOperationException.
            var source = activities.First(x => x.Id == connection.Source.Id.ToString());
            var target = activities.First(x => x.Id == connection.Target.Id.ToString());

            var newConnection = new global::Elsa.Workflows.Activities.Flowchart.Models.Connection
            {
                Source = new global::Elsa.Workflows.Activities.Flowchart.Models.Endpoint(source, connection.Source.Port),
                Target = new global::Elsa.Workflows.Activities.Flowchart.Models.Endpoint(target, connection.Target.Port)
            };

            connections.Add(newConnection);
        }

        // Start is the first activity whose CanStartWorkflow is true; with none, First throws and
        // translation fails.
        var flowchart = new Flowchart
        {
            Id = masterWorkflow.InstanceId.ToString(),
            Name = masterWorkflow.Name,
            Start = activities.First(x => x.CanStartWorkflow),
            Activities = [.. activities],
            Connections = [.. connections],
            CustomProperties = new Dictionary<string, object>
            {
                { "schemaId", masterWorkflow.SchemaId },
                { "schemaName", masterWorkflow.Name }
            },
        };

        // Create a root wrapper
        return new Workflow(flowchart);
    }
}
