/*
 * Registers the Elsa engine with Entity Framework Core persistence for both workflow management
 * and runtime. It also registers the translator, state manager and runner that drive it. The
 * default bookmark queue purger is swapped for a decorator that handles its exceptions.
 */
using Elsa.EntityFrameworkCore;
using Elsa.EntityFrameworkCore.Extensions;
using Elsa.EntityFrameworkCore.Modules.Management;
using Elsa.EntityFrameworkCore.Modules.Runtime;
using Elsa.Extensions;
using Elsa.Workflows.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using GalmeRo.Workflows.Core.Workflows;
using GalmeRo.Workflows.Elsa.Activities;
namespace GalmeRo.Workflows.Elsa.Bootstrap;
public static class DependencyInjection
{
    public static IServiceCollection RegisterWorkflowRunner(this IServiceCollection services, bool isPostgreSQLProvider, string connectionString, string schema)
    {
        services.AddElsa(elsa =>
        {
            // One options object is shared, so management and runtime tables use the same given
            // schema.
            var dbContextOptions = new ElsaDbContextOptions { SchemaName = schema };

            if (isPostgreSQLProvider)
            {
                elsa.UseWorkflowManagement(management => management.UseEntityFrameworkCore(ef => ef.UsePostgreSql(connectionString, dbContextOptions)))
                    .UseWorkflowRuntime(runtime => runtime.UseEntityFrameworkCore(ef => ef.UsePostgreSql(connectionString, dbContextOptions)));
                // Returning here keeps the SQL Server setup below from also running; a false flag
                // selects SQL Server.
                return;
            }

            elsa.UseWorkflowManagement(management => management.UseEntityFrameworkCore(ef => ef.UseSqlServer(connectionString, dbContextOptions)))
                .UseWorkflowRuntime(runtime => runtime.UseEntityFrameworkCore(ef => ef.UseSqlServer(connectionString, dbContextOptions)));
        });

        services.AddScoped<IWorkflowTranslator<global::Elsa.Workflows.Activities.Workflow>, ElsaWorkflowTranslator>();
        services.AddScoped<ElsaWorkflowStateManager>();
        services.AddScoped<IMasterWorkflowRunner, ElsaWorkflowRunner>();

        // Replace the Elsa purger with its exception-safe decorator.
        services.RemoveAll<IBookmarkQueuePurger>();
        // Registered as its concrete type only, so resolving IBookmarkQueuePurger yields the
        // decorator registered next.
        services.AddScoped<DefaultBookmarkQueuePurger>();
        services.AddScoped<IBookmarkQueuePurger, BookmarkQueuePurgerExceptionDecorator>();
        return services;
    }
}
