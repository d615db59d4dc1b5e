/*
 * Builds a workflow from a WorkflowStartModel. The public constructor settles the instance id
 * first, so the base definition and the MasterWorkflowContext share one id. The model's activity
 * and connection lists are used directly, and AddActivity and AddConnection extend them in place.
 */
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Core.Activities;
using GalmeRo.Workflows.Core.Models.Workflow;

namespace GalmeRo.Workflows.Core.Workflows;

/// <summary>
/// Provides a master workflow object
/// </summary>
public class MasterWorkflow : MasterWorkflowDefinition
{
    #region Collection fields

    private readonly List<ActivityWrapper> _activities;
    private readonly List<MasterActivityConnection> _connections;

    #endregion

    #region Constructors

    /// <summary>
    /// A model without an instance id starts a new instance with a fresh id.
    /// </summary>
    public MasterWorkflow(WorkflowStartModel model)
        : this(model, model.InstanceId ?? Guid.NewGuid())
    {
    }

    /// <summary>
    /// The id is resolved once, before this runs. Calling Guid.NewGuid separately for the base and
    /// the context would give the instance two different identifiers.
    /// </summary>
    private MasterWorkflow(WorkflowStartModel model, Guid instanceId)
        : base(model.SchemaId, model.Name, instanceId)
    {
        // Only the references are assigned, so adding through this object also changes
        // model.Activities and model.Connections, and the reverse.
        _activities = model.Activities;
        _connections = model.Connections;
        // The context gets the same schema id, name and instance id as the base, plus the model's
        // parameters, user details and start type.
        _context = new MasterWorkflowContext(model.SchemaId, instanceId, model.Name, model.Parameters,
            model.UserId, model.UserName, model.StartType);
    }

    #endregion

    #region Public properties

    public List<ActivityWrapper> Activities => _activities;
    public List<MasterActivityConnection> Connections => _connections;
    public MasterWorkflowContext Context => _context;

    #endregion

    #region Public methods

    public void AddActivity(ActivityWrapper activity)
    {
        _activities.Add(activity);
    }

    public void AddConnection(MasterActivityConnection connection)
    {
        _connections.Add(connection);
    }

    #endregion

    #region Private fields

    private readonly MasterWorkflowContext _context;

    #endregion
}
