/*
 * Registers the workflow subsystem in a service collection. RegisterWorkflows runs four steps in
 * order: activity implementations found by reflection, workflow services, handler services, and
 * the Elsa runner. The Elsa step rejects any SQL provider other than MSSQL and PostgreSQL.
 * AutoMapper profiles are added separately through RegisterWorkflowMappingProfiles on the mapper
 * configuration. The scoped IActivityImplementation registrations made here are what the activity
 * definition provider and the built-in implementation provider enumerate.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using GalmeRo.EventHandling.Abstractions.Services.Internal;
using GalmeRo.Infrastructure.MasterLockLib;
using GalmeRo.Workflows.Activities;
using GalmeRo.Workflows.Contracts.Models.Activitites;
using GalmeRo.Workflows.Core.Activities;
using GalmeRo.Workflows.Mappers;
using GalmeRo.Workflows.Services;
using GalmeRo.Workflows.Services.Contracts;
using GalmeRo.Workflows.Services.DataAccess;
using GalmeRo.Workflows.Services.Handlers;
using System;
using System.Linq;
using IWorkflowAwaitingStateService = GalmeRo.Workflows.Core.Workflows.IWorkflowAwaitingStateService;
using IWorkflowChronicler = GalmeRo.Workflows.Core.Workflows.IWorkflowChronicler;
using IWorkflowLogger = GalmeRo.Workflows.Core.Workflows.IWorkflowLogger;
using IWorkflowReferenceService = GalmeRo.Workflows.Core.Workflows.IWorkflowReferenceService;
using WorkflowResourcesCleaner = GalmeRo.Workflows.Services.WorkflowResourcesCleaner;
using WorkflowService = GalmeRo.Workflows.Services.WorkflowService;

namespace GalmeRo.Workflows.Bootstrap;

public static class DependencyInjection
{
    /// <summary>
    /// Регистрация зависимостей для работы с бизнес-процессами.
    /// </summary>
    /// <param name="services">Коллекция сервисов.</param>
    /// <param name="sqlProvider">Поставщик SQL.</param>
    /// <param name="connectionString">Строка подключения к БД.</param>
    /// <param name="schema">Схема БД.</param>
    /// <returns>Коллекция сервисов.</returns>
    public static IServiceCollection RegisterWorkflows(
        this IServiceCollection services,
        Common.Common.SqlProvider sqlProvider,
        string connectionString,
        string schema)
    {
        services.RegisterActivityImplementations();
        services.RegisterWorkflowServices();
        services.RegisterHandlerServices();
        // This step runs last, so when its provider check throws ArgumentOutOfRangeException, the
        // earlier registrations are already in the collection.
        services.RegisterElsa(sqlProvider, connectionString, schema);
        return services;
    }

    /// <summary>
    /// Регистрация маппинг-профилей для работы с бизнес-процессами.
    /// </summary>
    /// <param name="mc">Конфигурация маппинга.</param>
    public static void RegisterWorkflowMappingProfiles(this AutoMapper.IMapperConfigurationExpression mc)
    {
        // RegisterWorkflows does not call this method, so it has to be invoked on the mapper
        // configuration itself.
        mc.AddProfile(new WorkflowSchemaMappingProfile());
        mc.AddProfile(new WorkflowAwaitingStateMappingProfile());
        mc.AddProfile(new MasterDataAccessMappingProfile());
    }

    private static IServiceCollection RegisterActivityImplementations(this IServiceCollection services)
    {
        // Scans only the assembly that contains RunWorkActivity and takes every non-abstract class
        // assignable to ActivityImplementation; activities from other assemblies are not
        // registered here.
        foreach (var type in typeof(RunWorkActivity).Assembly
            .GetTypes()
            .Where(x => !x.IsAbstract && x.IsClass && typeof(Contracts.Models.Activitites.ActivityImplementation).IsAssignableFrom(x)))
        {
            // Each type is added as another scoped IActivityImplementation. GetServices therefore
            // returns one instance of each per scope, while a single GetService call returns only
            // the last one added.
            services.Add(new ServiceDescriptor(typeof(IActivityImplementation), type, ServiceLifetime.Scoped));
        }

        services.AddScoped<IActivityImplemetationProvider, ActivityImplementationProvider>();
        services.AddScoped<ActivityDefinitionProvider>();
        return services;
    }

    private static IServiceCollection RegisterWorkflowServices(this IServiceCollection services)
    {
        // The singletons here (this notification service, ActivityLogger and the custom-activities
        // loader) get one instance per container, so they must not capture scoped services.
        services.AddSingleton<IWorkflowNotificationService, WorkflowNotificationService>();
        services.AddScoped<IWorkflowChronicler, WorkflowChronicler>();
        services.AddScoped<IWorkflowLogger, WorkflowLogger>();
        services.AddSingleton<ActivityLogger>();
        services.AddScoped<IWorkflowAwaitingStateService, WorkflowAwaitingStateService>();
        services.AddScoped<IWorkflowSchemaService, WorkflowSchemaService>();
        services.AddScoped<WorkflowBuilder>();
        services.AddScoped<IWorkflowService, WorkflowService>();
        services.AddScoped<ITagService, TagService>();
        services.AddScoped<IWorkflowReferenceService, WorkflowReferenceService>();
        services.AddScoped<IWorkflowResourcesCleaner, WorkflowResourcesCleaner>();
        services.AddSingleton<ICustomActivitiesLoader, Activities.Custom.CustomActivitiesLoader>();
        services.AddScoped<Workflows.Contracts.Services.IMasterDataAccessService, MasterDataAccessService>();
        return services;
    }

    private static IServiceCollection RegisterHandlerServices(this IServiceCollection services)
    {
        services.AddScoped<IWorkActivityService, WorkActivityService>();
        services.AddScoped<WorkResultsParser>();
        return services;
    }

    private static IServiceCollection RegisterElsa(
        this IServiceCollection services,
        Common.Common.SqlProvider sqlProvider,
        string connectionString,
        string schema)
    {
        // Any other provider value, including one outside the enum's defined members, throws
        // before Elsa is configured.
        if (sqlProvider != Common.Common.SqlProvider.MSSQL && sqlProvider != Common.Common.SqlProvider.PostgreSQL)
            throw new ArgumentOutOfRangeException(nameof(sqlProvider), "Elsa supports MSSQL and PostgreSQL only");

        services.AddScoped<IWorkflowService, WorkflowService>();
        // Only PostgreSQL sets the flag; MSSQL passes false to the Elsa runner registration,
        // together with the same connection string and schema.
        var usePostgresql = sqlProvider == Common.Common.SqlProvider.PostgreSQL;
        Elsa.Bootstrap.DependencyInjection.RegisterWorkflowRunner(services, usePostgresql, connectionString, schema);
        return services;
    }
}
