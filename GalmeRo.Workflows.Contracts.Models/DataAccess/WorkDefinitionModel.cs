using GalmeRo.Workflows.Contracts.Models.Enums;
using System.Collections.Generic;

namespace GalmeRo.Workflows.Contracts.Models.DataAccess
{
	/// <summary>
	/// Class representing a Work Definition Model.
	/// </summary>
	public sealed record WorkDefinitionModel
	{
		/// <summary>
		/// Identificator of the Work Definition.
		/// </summary>
		public long Id { get; set; }
		/// <summary>
		/// Name of the Work Definition.
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// Description of the Work Definition.
		/// </summary>
		public string Description { get; set; }
		/// <summary>
		/// Identificator of the project assigned to the Work Definition.
		/// </summary>
		public long ProjectId { get; set; }
		/// <summary>
		/// Identificator of the project version.
		/// </summary>
		public long? UsedProjectVersionId { get; set; }
		/// <summary>
		/// Identificator of the Work Queue assigned to the Work Definition.
		/// </summary>
		public long WorkQueueId { get; set; }
		/// <summary>
		/// Maximum elements within the whole Work Queue.
		///
		/// If the field is null, than the value taken from the Work Queue should be used.
		/// </summary>
		public int? WorkQueueMaxUnhandledElements { get; set; } = null;
		/// <summary>
		/// The previous number of executions of the Workflow before the start timeout occurs.
		/// </summary>
		public int? WorkQueueStartTimeout { get; set; }
		/// <summary>
		/// Workflow execution timeout in milliseconds.
		/// If the value is not set (null), default value should be taken from the Web App configuration.
		/// </summary>
		public int? ExecutionTimeout { get; set; }
		/// <summary>
		/// Determine whether work may be queued more than one time.
		/// </summary>
		public bool IsRepeatable { get; set; }
		/// <summary>
		/// Setting of log detail level.
		/// </summary>
		public StatusLog LoggingMode { get; set; }
		/// <summary>
		/// Marker whether the WorkDefinition is deleted or not.
		/// </summary>
		public bool IsDeleted { get; set; }
		/// <summary>
		/// Flag if session should be created and queued into robot.
		/// </summary>
		public bool CreateSession { get; set; }
		/// <summary>
		/// Identificator of the Access Group.
		/// </summary>
		public long? AccessGroupId { get; set; }
	}
}
