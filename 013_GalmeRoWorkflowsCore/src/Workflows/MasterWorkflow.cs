using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Core.Activities;

namespace GalmeRo.Workflows.Core.Workflows;

/// <summary>
/// Provides a master workflow object
/// </summary>
public class MasterWorkflow : MasterWorkflowDefinition
{
    #region Collection fields

    /// <summary>
    /// Never reassigned, but no initializer or constructor is shown here, so callers should not
    /// assume the list is non-null.
    /// </summary>
    private readonly List<ActivityWrapper> _activities;
    private readonly List<MasterActivityConnection> _connections;

    #endregion

    #region Public properties

    /// <summary>
    /// Returns the live list, so changes made by callers go straight into the workflow with no copy
    /// and no duplicate check.
    /// </summary>
    public List<ActivityWrapper> Activities => _activities;
    public List<MasterActivityConnection> Connections => _connections;
    public MasterWorkflowContext Context => _context;

    #endregion

    #region Public methods

    public void AddActivity(ActivityWrapper activity)
    {
        // Duplicates are not rejected, so one activity may be added twice.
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
