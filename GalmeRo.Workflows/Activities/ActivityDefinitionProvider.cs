/*
 * Builds the list of activity definitions for workflow design: each IActivityImplementation
 * resolved from the injected provider becomes an ActivityDefinition, and, unless excluded, the
 * ones from CustomActivitiesRegistry's provider are added to the result.
 */
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Activitites;
using GalmeRo.Workflows.Bootstrap;

using Microsoft.Extensions.DependencyInjection;

using System;
using System.Collections.Generic;
using System.Linq;

namespace GalmeRo.Workflows.Activities;

public sealed class ActivityDefinitionProvider
{
	private readonly IServiceProvider _serviceProvider;
	public ActivityDefinitionProvider(IServiceProvider serviceProvider)
	{
		_serviceProvider = serviceProvider;
	}

	public List<ActivityDefinition> ListActivityDefinitions(bool includeCustomActivities = true)
	{
		// When Name is null, a built-in entry takes UniqueName with every occurrence of
		// StartActivity's namespace plus a dot removed, so "<that namespace>.Foo" becomes "Foo".
		var activityDefinitions = _serviceProvider.GetServices<IActivityImplementation>()
			.Select(x => new ActivityDefinition
			{
				UniqueName = x.UniqueName,
				Name = x.Name ?? x.UniqueName.Replace(typeof(StartActivity).Namespace + ".", ""),
				Description = x.Description,
				ActivityInterface = x.ActivityInterface,
				BlockInterface = x.BlockInterface
			}).ToList();
		if (!includeCustomActivities)
			return activityDefinitions;

		var customActivityDefinitions = CustomActivitiesRegistry.ServiceProvider.GetServices<IActivityImplementation>()
		.Select(x => new ActivityDefinition
		{
			UniqueName = x.UniqueName,
			Name = x.Name ?? x.UniqueName,
			Description = x.Description,
			ActivityInterface = x.ActivityInterface,
			BlockInterface = x.BlockInterface
		}).ToList();

		// Union drops entries that ActivityDefinition's equality treats as duplicates; custom
		// entries fall back to the full UniqueName as Name.
		return activityDefinitions.Union(customActivityDefinitions).ToList();
	}
}
