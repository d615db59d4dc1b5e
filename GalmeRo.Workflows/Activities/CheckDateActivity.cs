/*
 * A conditional workflow activity. It picks Then when the current moment, shifted by an hour
 * offset, falls on one of a schedule type's calendar dates at exactly its start time, and picks
 * Else otherwise. Parameters are read through the nested CheckDateParameters wrapper. The result
 * is a single outcome value that names the port.
 */
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Workflows.Contracts.Extensions;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Activitites;
using GalmeRo.Workflows.Contracts.Models.Enums;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Contracts.Models.Presentation;
using GalmeRo.Workflows.Core.Activities;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GalmeRo.Workflows.Activities;

/// <summary>
/// Действия: проверить дату.
/// </summary>
public sealed class CheckDateActivity : ActivityImplementation, IActivityImplementation
{
	private readonly IScheduleTypeService _scheduleTypeService;
	private readonly global::Master.Common.IDateTimeProvider _dateTimeProvider;

	ActivityBehaviors IActivityImplementation.Behavior => ActivityBehaviors.Regular;



	public CheckDateActivity(IScheduleTypeService scheduleTypeService, global::Master.Common.IDateTimeProvider dateTimeProvider)
	{
		_scheduleTypeService = scheduleTypeService;
		_dateTimeProvider = dateTimeProvider;
	}


	public override ActivityInterface ActivityInterface => new()
	{
		Parameters =
		[
			new ActivityParameter.SelectorParameter<SelectorData.LongData>("ScheduleTypeId", true, ParameterSourceTypes.ScheduleDefinition, false, false)
			  {
					DisplayOnBlock = true,
					DisplayNameAsIs = false,

				},
			new ActivityParameter.PlainNumberParameter("UtcTimeZone", false, -12, 14)
			{
					DisplayOnBlock = true,
					DisplayNameAsIs = false,

				},
		],
		Results = []
	};

	/// <summary>
	/// Then and Else are the bottom ports, and HandleAsync writes PortOutcomes.ToString() so its
	/// outcome text matches these ports.
	/// </summary>
	public override BlockInterface BlockInterface =>
new()
{
	Ports =
	[
			  new ActivityPort(ActivityPortAlignment.TopLeft, PortOutcomes.InTop),
					new ActivityPort(ActivityPortAlignment.TopRight, PortOutcomes.InBottom),
					new ActivityPort(ActivityPortAlignment.BottomRight, PortOutcomes.Else),
					new ActivityPort(ActivityPortAlignment.BottomLeft, PortOutcomes.Then)
	],
	HasErrorPath = false,
	PortComposition = PortCompositions.Conditional
};

	public override async Task<List<ActivityResult>> HandleAsync(List<ActivityParameter> parameters, Dictionary<Guid, List<ActivityResult>> results, CancellationToken cancellationToken)
	{
		var input = new CheckDateParameters(parameters);
		var outcomePort = string.Empty;
		var schedule = await _scheduleTypeService.GetByIdAsync(input.ScheduleTypeId);

		// If the schedule is missing or CalendarStartTimes does not parse as a TimeOnly,
		// outcomePort stays an empty string and neither Then nor Else is named.
		if (schedule is not null && TimeOnly.TryParse(schedule.CalendarStartTimes, out var calendarStartTime))
		{
			var now = _dateTimeProvider.Now;
			// Only hour and minute are kept, so a start time parsed with seconds, such as
			// 12:30:15, never equals currentTime.
			var currentTime = new TimeOnly(now.AddHours(input.UtcTimeZone).Hour, now.AddHours(input.UtcTimeZone).Minute);
			// The date and the time both use the shifted clock. With Now at 22:30 and UtcTimeZone
			// 3, the shifted value is 01:30 on the next day. Then is chosen only if that next date
			// is in CalendarDates and the start time is 01:30.
			outcomePort = schedule.CalendarDates.Contains(DateOnly.FromDateTime(now.AddHours(input.UtcTimeZone))) && calendarStartTime == currentTime ? PortOutcomes.Then.ToString() : PortOutcomes.Else.ToString();
		}

		return [new(Constants.Outcomes.OUTCOME, ActivityDataTypes.Text, outcomePort)];
	}

	private class CheckDateParameters
	{
		private readonly List<ActivityParameter> _parameters;

		public CheckDateParameters(List<ActivityParameter> parameters)
		{
			_parameters = parameters;
		}

		public long ScheduleTypeId => _parameters.GetRequiredParameter<ActivityParameter.SelectorParameter<SelectorData.LongData>>("ScheduleTypeId").Value.Value;

		/// <summary>
		/// A missing UtcTimeZone parameter counts as 0 and leaves Now unshifted.
		/// </summary>
		public int UtcTimeZone => _parameters.GetParameter<ActivityParameter.PlainNumberParameter>("UtcTimeZone")?.Value ?? 0;
	}
}
