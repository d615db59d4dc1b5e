/*
 * Carries a batch of activity state models as an internal event message that names no single
 * entity or numeric status.
 */
using System.Collections.Generic;
using GalmeRo.Common.Models.Interfaces;
using GalmeRo.Workflows.Contracts.Models;

namespace GalmeRo.EventHandling.Abstractions.Models.Messages;

public record ActivityStateChangedMessage : IInternalEventMessage
{
	#region Interface properties

	public string EntityId => null;

	public int? StatusAsNumber => null;

	#endregion

	public List<ActivityStateModel> States { get; set; }

	public ActivityStateChangedMessage()
	{
		// Starts as an empty list rather than null, though the public setter can replace it.
		States = new List<ActivityStateModel>();
	}
} 
