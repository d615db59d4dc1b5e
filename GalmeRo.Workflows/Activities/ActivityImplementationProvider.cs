/*
 * Turns an ActivityModel into an ActivityWrapper by choosing where the activity implementation
 * comes from. The public provider opens a service scope and routes by UniqueName. Names that start
 * with StartActivity's namespace go to the built-in provider, which searches the scope's
 * registered implementations. All others go to the custom provider, which searches
 * CustomActivitiesRegistry's provider and throws a logged WorkflowBuildingException when nothing
 * matches. Both then take the awaiting-state service, the activity state-change observable and the
 * encryption service from that same scope to build the wrapper.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using GalmeRo.Workflows.Core.Activities;
using GalmeRo.Workflows.Core.Exceptions;
using GalmeRo.Workflows.Core.Workflows;
using GalmeRo.Workflows.Contracts.Models.Activitites;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Services;
using GalmeRo.Workflows.Bootstrap;

using System;
using System.Linq;

using GalmeRo.Common.Services.Abstractions;
using GalmeRo.EventHandling.Abstractions.Models.Messages;
using GalmeRo.EventHandling.Abstractions.Services.Internal;

namespace GalmeRo.Workflows.Activities;

/// <summary>
/// Провайдер экземпляра действия, реализующий фабричный метод создания действий.
/// </summary>
internal sealed class ActivityImplementationProvider : IActivityImplemetationProvider
{
	private readonly IServiceScopeFactory _scopeFactory;
	private readonly ILogger<IActivityImplemetationProvider> _logger;
	/// <summary>
	/// Конструктор класса <see cref="ActivityImplementationProvider"/>.
	/// </summary>
	/// <param name="scopeFactory">Фабрика скоупов сервисов.</param>
	/// <param name="logger">Логгер.</param>
	public ActivityImplementationProvider(IServiceScopeFactory scopeFactory, ILogger<IActivityImplemetationProvider> logger)
	{
		_scopeFactory = scopeFactory;
		_logger = logger;
	}

	/// <summary>
	/// Получить действие по модели действия.
	/// </summary>
	/// <param name="model">Модель действия.</param>
	/// <param name="workflowContext">Контекст бизнес-процесса.</param>
	/// <returns>Обёртка над действием.</returns>
	public ActivityWrapper GetActivityImplementation(ActivityModel model, MasterWorkflowContext workflowContext)
	{
		// Each call gets a new scope, which the chosen inner provider shares; the using
		// declaration disposes it when this method returns.
		using var scope = _scopeFactory.CreateScope();
		
		// The prefix test alone decides the route, so a custom activity whose UniqueName starts
		// with the built-in namespace is looked up among the built-in registrations.
		IActivityImplemetationProvider activityProvider = model.UniqueName.StartsWith(typeof(StartActivity).Namespace) ?
			new BuiltInActivityImplementationProvider(scope) :
		new CustomActivityImplementationProvider(scope, _logger);

		return activityProvider.GetActivityImplementation(model, workflowContext);
	}
}

internal sealed class BuiltInActivityImplementationProvider : IActivityImplemetationProvider
{
	private readonly IServiceScope _serviceScope;
	public BuiltInActivityImplementationProvider(IServiceScope scope)
	{
		_serviceScope = scope;
	}


	public ActivityWrapper GetActivityImplementation(ActivityModel model, MasterWorkflowContext workflowContext)
	{
		// Enumerating GetServices creates every scoped implementation in this scope, and First
		// throws InvalidOperationException when no UniqueName matches, whereas the custom path
		// throws its own exception.
		var activityImplementation = _serviceScope.ServiceProvider
			.GetServices<IActivityImplementation>()
			.First(x => x.UniqueName == model.UniqueName);

		var awaitingStateService = _serviceScope.ServiceProvider.GetRequiredService<IWorkflowAwaitingStateService>();
		var activityStateChageObservable = _serviceScope.ServiceProvider
			.GetRequiredService<InternalEventObservable<ActivityStateChangedMessage>>();


		var encryptionService = _serviceScope.ServiceProvider.GetRequiredService<IEncryptionService>();
		// The built-in path gives the wrapper the same three services as the custom path, but it
		// assigns no master-data service.
		return new ActivityWrapper(model, activityImplementation, workflowContext, awaitingStateService, activityStateChageObservable, encryptionService);
	}
}

internal sealed class CustomActivityImplementationProvider : IActivityImplemetationProvider
{
	private readonly IServiceScope _serviceScope;
	private readonly ILogger<IActivityImplemetationProvider> _logger;
	public CustomActivityImplementationProvider(IServiceScope scope, ILogger<IActivityImplemetationProvider> logger)
	{
		_serviceScope = scope;
		_logger = logger;
	}


	public ActivityWrapper GetActivityImplementation(ActivityModel model, MasterWorkflowContext workflowContext)
	{
		// Custom implementations are resolved from the registry's own provider, not from this
		// scope.
		var activityImplementation = CustomActivitiesRegistry.ServiceProvider
			.GetServices<IActivityImplementation>()
			.FirstOrDefault(x => x.UniqueName == model.UniqueName);

		if (activityImplementation is null)
		{
			_logger.LogError("Custom activity implementation not found for activity: {UniqueName}", model.UniqueName);
			// The exception carries the workflow's SchemaId, so the failure names the schema being
			// built.
			throw new WorkflowBuildingException(workflowContext.SchemaId, $"Custom activity implementation not found for activity: {model.UniqueName}");
		}

		var awaitingStateService = _serviceScope.ServiceProvider.GetRequiredService<IWorkflowAwaitingStateService>();
		var activityStateChageObservable = _serviceScope.ServiceProvider
			.GetRequiredService<InternalEventObservable<ActivityStateChangedMessage>>();
		var encryptionService = _serviceScope.ServiceProvider.GetRequiredService<IEncryptionService>();
		// Only custom activities have MasterDataService assigned here, and the value comes from
		// this scope.
		var masterDataService = _serviceScope.ServiceProvider.GetRequiredService<IMasterDataAccessService>();
		(activityImplementation as ActivityImplementation).MasterDataService = masterDataService;

		return new ActivityWrapper(model, activityImplementation, workflowContext, awaitingStateService, activityStateChageObservable, encryptionService);
	}
}
