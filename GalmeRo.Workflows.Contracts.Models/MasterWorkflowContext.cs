using GalmeRo.Workflows.Contracts.Models.Parameters;
using System.Collections.Concurrent;

namespace GalmeRo.Workflows.Contracts.Models
{
    /// <summary>
    /// MasterWorkflowContext class that holds the context for a workflow execution, including activity parameters and execution state
    /// </summary>
    public sealed class MasterWorkflowContext : MasterWorkflowDefinition
    {
        /// <summary>
        /// Keyed by activity id; the lists stored as values are plain lists with no locking of
        /// their own.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, List<ActivityParameter>> _activityParameters;
        private readonly ConcurrentBag<long> _runningWorkDefinitionIds;
        private readonly ConcurrentBag<ActivityParameter> _parameters;
        private readonly WorkflowStartTypes _startType;
        private string _userId;
        private string _userName;

        /// <summary>
        /// Constructor for the MasterWorkflowContext class, initializing the context with workflow definition and execution parameters
        /// </summary>
        /// <param name="schemaId">ID of the workflow schema</param>
        /// <param name="workflowInstanceId">Unique identifier for the workflow instance</param>
        /// <param name="name">Name of the workflow</param>
        /// <param name="parameters">List of activity parameters for the workflow execution</param>
        /// <param name="userId">ID of the user triggering the workflow</param>
        /// <param name="userName">Name of the user triggering the workflow</param>
        /// <param name="startType">Type of workflow start (Manual, External, or IO)</param>
        public MasterWorkflowContext(long schemaId, Guid workflowInstanceId, string name,
            List<ActivityParameter> parameters, string userId, string userName, WorkflowStartTypes startType)
            : base(schemaId, name, workflowInstanceId)
        {
            _activityParameters = [];

            // Copies the caller's list into a concurrent bag so later changes to that list do not
            // affect the context and parallel activities can add safely.
            var paramsList = new ConcurrentBag<ActivityParameter>();
            foreach (var param in parameters)
            {
                paramsList.Add(param);
            }

            _parameters = paramsList;
            _runningWorkDefinitionIds = [];
            _userId = userId;
            _userName = userName;
            _startType = startType;
        }
        
        /// <summary>
        /// Exposes the live dictionary, so callers can bypass the first-wins rule of
        /// AddActivityParameter.
        /// </summary>
        public ConcurrentDictionary<Guid, List<ActivityParameter>> ActivityParameters => _activityParameters;
        public ConcurrentBag<ActivityParameter> Parameters => _parameters;
        public string UserId => _userId;
        public string UserName => _userName;
        public WorkflowStartTypes StartType => _startType;
        
        /// <summary>
        /// Builds a new list on every read, so repeated access allocates and reflects registrations
        /// made since the last read.
        /// </summary>
        public List<long> RunningWorkDefinitionIds => ListRunningWorkDefinitionIds();

        /// <summary>
        /// Adds activity-specific parameters to the context collection
        /// </summary>
        /// <param name="activityId">ID of the activity these parameters belong to</param>
        /// <param name="parameters">List of parameters to associate with the activity</param>
        public void AddActivityParameter(Guid activityId, List<ActivityParameter> parameters)
        {
            // The first list stored for an activity wins; later calls for the same id leave it in
            // place and the passed list is dropped.
            _activityParameters.AddOrUpdate(activityId, parameters, (key, oldResult) => oldResult);
        }

        /// <summary>
        /// Retrieves activity-specific parameters from the context collection
        /// </summary>
        /// <param name="activityId">ID of the activity to retrieve parameters for</param>
        /// <returns>List of activity parameters, or an empty list if no parameters found</returns>
        public List<ActivityParameter> ListActivityParametersById(Guid activityId)
        {
            // Returns the stored list itself, not a copy, so callers that modify it change the
            // context's state.
            return _activityParameters.TryGetValue(activityId, out var results)
                ? results
                : [];
        }

        /// <summary>
        /// Lists all workflow-level parameters from the context collection
        /// </summary>
        /// <returns>List of all workflow-level parameters</returns>
        public List<ActivityParameter> ListParameters()
        {
            // Snapshot copy of the bag; order is not guaranteed to match the order passed to the
            // constructor.
            return [.. _parameters];
        }
        
        /// <summary>
        /// Adds a work definition ID to the list of currently running work definitions.
        /// Used by subflow blocks to register active child workflow instances.
        /// </summary>
        /// <param name="id">Work definition ID to add to the running definitions list</param>
        public void AddWorkDefinitionId(long id)
        {
            // Duplicates are accepted here and filtered only when the ids are listed.
            _runningWorkDefinitionIds.Add(id);
        }
        
        /// <summary>
        /// Retrieves a distinct list of all currently running work definition IDs
        /// </summary>
        /// <returns>List of unique work definition IDs that are currently in execution</returns>
        private List<long> ListRunningWorkDefinitionIds()
        {
            // The bag keeps duplicates when a subflow registers the same id twice, so Distinct
            // collapses them here; ids are never removed.
            return [.. _runningWorkDefinitionIds.Distinct()];
        }
    }

    /// <summary>
    /// Base class for MasterWorkflowContext providing core workflow definition properties
    /// </summary>
    public class MasterWorkflowDefinition
    {
        private readonly Guid _instanceId;
        private readonly long _schemaId;
        private readonly string _name;

        /// <summary>
        /// Constructor that initializes workflow definition properties
        /// </summary>
        /// <param name="schemaId">Unique identifier for the workflow schema</param>
        /// <param name="name">Display name of the workflow</param>
        /// <param name="instanceId">Unique identifier for this specific workflow execution instance</param>
        public MasterWorkflowDefinition(long schemaId, string name, Guid instanceId)
        {
            _schemaId = schemaId;
            _name = name;
            _instanceId = instanceId;
        }

        public long SchemaId => _schemaId;
        public string Name => _name;
        public Guid InstanceId => _instanceId;
    }

}
