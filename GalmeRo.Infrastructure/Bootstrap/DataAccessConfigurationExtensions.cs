/*
 * Registers data access in dependency injection. RegisterDbFactory picks the pooled context
 * factory and the context provider for the configured SQL provider. The scanning methods register
 * entity selectors, custom data queries and provider-matched raw SQL queries as transient services
 * under each class's first interface. RegisterHttpClient adds the HTTP client services.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.SqlServer.Infrastructure.Internal;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using GalmeRo.Common.Common;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.Attributes;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Infrastructure.Data;
using GalmeRo.Infrastructure.EntityFramework;
using GalmeRo.Infrastructure.EntityFramework.CustomQueries;
using GalmeRo.Infrastructure.EntityFramework.Selectors;
using GalmeRo.Infrastructure.EntityFramework.SqlRawQueries;
using GalmeRo.Infrastructure.Http;
using Microsoft.FeatureManagement;
using Npgsql.EntityFrameworkCore.PostgreSQL.Infrastructure;

namespace GalmeRo.Infrastructure.Bootstrap;

public static class DataAccessConfigurationExtensions
{
    public static IServiceCollection RegisterDbFactory(
        this IServiceCollection services,
        IConfiguration configuration)
    {
        var connectionString = configuration.GetDbConnectionString();
        var schemaName = configuration.GetSchemaName();
        var commandTimeout = configuration.GetCommandTimeout();
        // Building a provider here to resolve IFeatureManager works only if feature management was
        // registered earlier. Both option lambdas capture this one instance.
        var featureManager = services
            .BuildServiceProvider()
            .GetRequiredService<IFeatureManager>();

        // Any value other than MSSQL or PostgreSQL throws, so startup stops on an unknown
        // Database:Provider.
        switch (configuration.GetSqlProvider())
        {
            case SqlProvider.MSSQL:
                // The contexts take their EF services from this container (UseInternalServiceProvider).
                services.AddEntityFrameworkSqlServer();
                // The last argument, 1024, caps how many context instances the pool keeps for
                // reuse.
                services.AddPooledDbContextFactory<MasterDbContextMsSql>(
                    (serviceProvider, options) =>
                    {
                        options.UseSqlServer(connectionString, opt =>
                        {
                            opt.CommandTimeout(commandTimeout);
                            // The migrations history table is placed in the configured schema
                            // rather than the default one.
                            opt.MigrationsHistoryTable("__EFMigrationsHistory", schemaName);
                        });
                        // The serviceProvider passed to this lambda is the one carrying the EF
                        // Core services registered just above.
                        options.UseInternalServiceProvider(serviceProvider);

                        options.ConfigureMasterInterceptors(featureManager, MasterFeatureManager.IsDetailedAuditEnabled());
                        // PendingModelChangesWarning is ignored, so migrating with a model that
                        // differs from the latest migration does not throw.
                        options.ConfigureWarnings(w => w.Ignore(RelationalEventId.PendingModelChangesWarning));
                    },
                    1024);
                // IDbContextProvider is bound to the provider-specific context, so consumers
                // receive a MasterDbContextBase without knowing which database is in use.
                services.AddSingleton<IDbContextProvider, DbContextProvider<MasterDbContextMsSql>>();
                break;
            case SqlProvider.PostgreSQL:
                services.AddEntityFrameworkNpgsql();
                services.AddPooledDbContextFactory<MasterDbContextPostgreSql>(
                    (serviceProvider, options) =>
                    {
                        // As with SQL Server, the command timeout is applied here; the history
                        // table stays where the search path puts it.
                        options.UseNpgsql(connectionString, opt => opt.CommandTimeout(commandTimeout));
                        options.UseInternalServiceProvider(serviceProvider);

                        options.ConfigureMasterInterceptors(featureManager, MasterFeatureManager.IsDetailedAuditEnabled());
                        options.ConfigureWarnings(w => w.Ignore(RelationalEventId.PendingModelChangesWarning));
                    },
                    1024);
                services.AddSingleton<IDbContextProvider, DbContextProvider<MasterDbContextPostgreSql>>();
                break;
            default:
                throw new ArgumentOutOfRangeException("Database:Provider");
        }
        
        // The master database factory is registered the same way for both providers.
        services.AddSingleton<IMasterDatabaseFactory, DbContextFactory>();
        return services;
    }

    public static IServiceCollection RegisterDbSelectors(this IServiceCollection services)
    {
        // Scans the assembly holding AgentEntitySelector for every type that implements a closed
        // IEntitySelector<T>.
        var selectors = typeof(AgentEntitySelector).Assembly.DefinedTypes
            .Where(x => Array.Exists(
                x.GetInterfaces(),
                i => i.IsGenericType &&
                     i.GetGenericTypeDefinition() == typeof(IEntitySelector<>)))
            .ToList();
        
        foreach (var typeInfo in selectors.Where(x => !x.IsInterface))
        {
            // The service type is the first interface reflection reports for the class, so a class
            // with several interfaces is registered under whichever one comes first.
            services.Add(new ServiceDescriptor(
                typeInfo.GetInterfaces()[0], 
                typeInfo, 
                ServiceLifetime.Transient));
        }
        
        return services;
    }
    
    public static IServiceCollection RegisterCustomQueryProviders(this IServiceCollection services)
    {
        // Only types whose direct base class is a CustomDataQueryBase<T> match; a class two levels
        // below it is not picked up.
        var selectors = typeof(AuditCustomDataQuery).Assembly.DefinedTypes
            .Where(t => t.BaseType != null && 
                        t.BaseType.IsGenericType && 
                        t.BaseType.GetGenericTypeDefinition() == typeof(CustomDataQueryBase<>))
            .ToList();
        
        foreach (var typeInfo in selectors.Where(x => !x.IsInterface))
        {
            // Each matched class must implement at least one interface, otherwise
            // GetInterfaces()[0] throws at startup.
            services.Add(new ServiceDescriptor(
                typeInfo.GetInterfaces()[0], 
                typeInfo, 
                ServiceLifetime.Transient));
        }
        
        return services;
    }

    public static IServiceCollection RegisterRawSqlQueries(
        this IServiceCollection services, 
        IConfiguration configuration)
    {
        var currentSqlProvider = configuration.GetSqlProvider();
        // A class is kept only if it implements IRawSqlQuery<T> and declares a
        // SqlProviderAttribute for the configured provider. For example, a class marked for MSSQL
        // is skipped when PostgreSQL is configured, so each query interface gets the
        // implementation for the current database.
        var rawSqlQueries = typeof(MsSqlDeleteWorkItemLogsSqlRawQuery).Assembly.DefinedTypes
            .Where(t => 
                t.IsClass && 
                Array.Exists(t.GetInterfaces(), i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IRawSqlQuery<>)) && 
                Array.Exists(t.GetCustomAttributes(false), (a) =>
                {
                    return a is SqlProviderAttribute sqlProvider && sqlProvider.Provider == currentSqlProvider;
                }));
            
        foreach (var typeInfo in rawSqlQueries)
        {
            services.Add(new ServiceDescriptor(
                typeInfo.GetInterfaces()[0], 
                typeInfo, 
                ServiceLifetime.Transient));
        }
        
        return services;
    }

    /// <summary>
    /// AddHttpClient registers IHttpClientFactory, and IBasicHttpClient is served by a single
    /// shared BasicHttpClient.
    /// </summary>
    public static IServiceCollection RegisterHttpClient(this IServiceCollection services)
    {
        services.AddHttpClient();
        services.AddSingleton<IBasicHttpClient, BasicHttpClient>();
        
        return services;
    }
    
}
