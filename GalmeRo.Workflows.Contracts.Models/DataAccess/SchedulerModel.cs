/*
 * Holds one scheduler row: its identifiers, active flag and author time zone offset.
 */
namespace GalmeRo.Workflows.Contracts.Models.DataAccess
{
	public sealed record SchedulerModel
	{
		public long Id { get; set; }
		public long ScheduleDefinitionId { get; set; }
		public int AuthorTimeZoneOffset { get; set; }
		/// <summary>
		/// Nullable, like WorkflowSchemaId, so either link may be absent.
		/// </summary>
		public long? WorkDefinitionId { get; set; }
		public long? WorkflowSchemaId { get; set; }
		public bool IsActive { get; set; }
		public long? AccessGroupId { get; set; }
	}
}
