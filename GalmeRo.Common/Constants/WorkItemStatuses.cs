/*
 * Groups work statuses into sets and maps them to and from task queue statuses. Each set property
 * builds a new array on every access, so a caller may change its copy without affecting others.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.Constants
{
	public static class WorkItemStatuses
	{
		public static WorkStatus[] CurrentItems => [WorkStatus.New, WorkStatus.InProgress];
		public static WorkStatus[] WorkingStatuses => [WorkStatus.InProgress, WorkStatus.InTimedOut];
		public static WorkStatus[] CompletedItems => [WorkStatus.Failed, WorkStatus.Succeed, WorkStatus.Canceled, WorkStatus.Disconnected, WorkStatus.Stopped, WorkStatus.NoVacantLicense, WorkStatus.TimedOut];
		/// <summary>
		/// Any queue status not listed, including Undefined, becomes WorkStatus.Undefined.
		/// </summary>
		public static WorkStatus Convert(TaskQueueItemStatus status)
		{
			return status switch
			{
				TaskQueueItemStatus.New => WorkStatus.New,
				TaskQueueItemStatus.Processing => WorkStatus.InProgress,
				TaskQueueItemStatus.Succeed => WorkStatus.Succeed,
				TaskQueueItemStatus.Failed => WorkStatus.Failed,
				TaskQueueItemStatus.TimedOut => WorkStatus.TimedOut,
				TaskQueueItemStatus.Canceled => WorkStatus.Canceled,
				TaskQueueItemStatus.Stopped => WorkStatus.Stopped,
				_ => WorkStatus.Undefined
			};
		}
		/// <summary>
		/// The mapping loses detail: Disconnected and NoVacantLicense both become Failed, and
		/// InTimedOut becomes TimedOut. A round trip therefore turns InTimedOut, which is one of
		/// the working statuses, into WorkStatus.TimedOut, which is one of the completed statuses.
		/// </summary>
		public static TaskQueueItemStatus Convert(WorkStatus status)
		{
			return status switch
			{
				WorkStatus.Undefined => TaskQueueItemStatus.Undefined,
				WorkStatus.New => TaskQueueItemStatus.New,
				WorkStatus.InProgress => TaskQueueItemStatus.Processing,
				WorkStatus.Failed => TaskQueueItemStatus.Failed,
				WorkStatus.Succeed => TaskQueueItemStatus.Succeed,
				WorkStatus.Canceled => TaskQueueItemStatus.Canceled,
				WorkStatus.Disconnected => TaskQueueItemStatus.Failed,
				WorkStatus.Stopped => TaskQueueItemStatus.Stopped,
				WorkStatus.TimedOut => TaskQueueItemStatus.TimedOut,
				WorkStatus.NoVacantLicense => TaskQueueItemStatus.Failed,
				WorkStatus.InTimedOut => TaskQueueItemStatus.TimedOut,
				_ => TaskQueueItemStatus.Undefined
			};
		}
	}
}
