/*
 * Work queue record with its type, optional access group and audit fields.
 */
using System;


namespace GalmeRo.Workflows.Contracts.Models.DataAccess
{
	public sealed record WorkQueueModel
	{
		public long Id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public WorkQueueModel.WorkQueueTypes Type { get; set; }
		public long? AccessGroupId { get; set; }
		public DateTime CreatedOn { get; set; }
		public string CreatedBy { get; set; }
		public DateTime? ModifiedOn { get; set; }
		public string ModifiedBy { get; set; }
		/// <summary>
		/// Default is 0, so a new model's Type reads as Default until it is set.
		/// </summary>
		public enum WorkQueueTypes
		{
			Default = 0,
			Strict = 1,
			Hybrid = 2,
		}
	}
}
