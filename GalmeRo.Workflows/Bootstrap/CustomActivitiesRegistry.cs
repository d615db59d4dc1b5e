/*
 * Keeps one static service collection and provider for activity implementations. Each registration
 * call clears the collection, adds every listed type as a scoped IActivityImplementation, and
 * rebuilds the provider. If no provider exists yet, ServiceProvider builds one lazily from the
 * current collection.
 */
namespace GalmeRo.Workflows.Bootstrap;

using System;
using System.Collections.Generic;
using System.Linq;
using Contracts.Models.Activitites;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

internal static class CustomActivitiesRegistry
{
    private static IServiceProvider _serviceProvider;

    private static IServiceCollection ServiceCollection { get; }
    public static IServiceProvider ServiceProvider => _serviceProvider ?? (_serviceProvider = ServiceCollection.BuildServiceProvider());

    static CustomActivitiesRegistry()
    {
        ServiceCollection = new ServiceCollection();
    }

    public static IServiceProvider RegisterCustomActivityImplementations(List<Type> loadedImplementations)
    {
        ServiceCollection.Clear();
        // TryAddEnumerable skips a service and implementation pair that is already present, so a
        // type listed twice is registered once.
        ServiceCollection.TryAddEnumerable(loadedImplementations.Select(imp => new ServiceDescriptor(typeof(IActivityImplementation), imp, ServiceLifetime.Scoped)));
        _serviceProvider = ServiceCollection.BuildServiceProvider();
        return _serviceProvider;
    }
}
