using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Mappings;
using GalmeRo.BusinessLogic.QuartzJobs.BackgroundJobs;
using GalmeRo.BusinessLogic.QuartzJobs.TasksJobs;
using GalmeRo.Common.Common;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Common.UserAuth;
using GalmeRo.EventHandling.Bootstrap;
using GalmeRo.IDP.Core.Models.Configuration;
using GalmeRo.IDP.ImageProcessing;
using GalmeRo.BusinessLogic.Services.SymmetricAlgorithm;
using GalmeRo.IDP.Mappings;
using GalmeRo.IDP.Processors;
using GalmeRo.Infrastructure;
using GalmeRo.Infrastructure.Bootstrap;
using GalmeRo.Infrastructure.Data;
using GalmeRo.Infrastructure.EntityFramework;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Infrastructure.MasterLockLib.Distributed;
using GalmeRo.Infrastructure.MasterLockLib.InMemory;
using GalmeRo.Infrastructure.MasterLockLib.Interfaces;
using GalmeRo.Infrastructure.UserAuth;
using GalmeRo.Workflows.Bootstrap;
using GalmeRo.Workflows.Migrator.Bootstrap;
using Master.Data;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.FeatureManagement;
using Quartz;
using StackExchange.Redis;
using System.Security.Claims;
using GalmeRo.BusinessLogic.Hubs;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.SignalR;
using Microsoft.IdentityModel.Tokens;
using GalmeRo.BusinessLogic.Abstractions.Cache;
using GalmeRo.BusinessLogic.Abstractions.Services.ClientInfoService;
using GalmeRo.BusinessLogic.Cache;
using GalmeRo.BusinessLogic.Services;
using GalmeRo.BusinessLogic.Services.Presentation;
using GalmeRo.BusinessLogic.Services.ClientInfoService;
using GalmeRo.BusinessLogic.Services.SignInState;
using GalmeRo.BusinessLogic.Services.UserActivity;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.Logging;
using GalmeRo.Infrastructure.UserAuth.Kerberos;
using GalmeRo.UserAuthentication.Core;
using GalmeRo.UserAuthentication;
using GalmeRo.UserAuthentication.Strategies;
using GalmeRo.UserAuthentication.Strategies.OpenId;

namespace Master;

/// <summary>
/// The start: the service registration (shared by Master's Program and the tests, so both build the
/// same container) and the steps the host runs before it serves.
/// </summary>
public static class MasterStartup
{
    public static WebApplication BuildMaster(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Services.AddMaster(builder.Configuration);
        var app = builder.Build();
        app.UseAuthentication();
        app.UseAuthorization();
        app.MapMasterHubs();
        return app;
    }

    /// <summary>
    /// Migrates and seeds the databases; runs once before the host starts.
    /// </summary>
    public static async Task InitializeMasterAsync(this IServiceProvider services)
    {
        using var scope = services.CreateScope();
        await scope.ServiceProvider.GetRequiredService<IDbInitializer>().InitializeAsync();
    }

    public static IServiceCollection AddMaster(this IServiceCollection services, IConfiguration configuration)
    {
        MasterFeatureManager.InitializedFeatureManagement(configuration);
        services.AddFeatureManagement();
        services.AddMemoryCache();
        services.AddHttpContextAccessor();
        services.AddMasterAuthentication(configuration);
        var security = configuration.GetSection(nameof(SecurityConfiguration)).Get<SecurityConfiguration>() ?? new SecurityConfiguration();
        services.AddSingleton(security);
        // The lockout rules of SecurityConfiguration are the Identity lockout options LockOutManager reads;
        // the ones not set keep Identity's defaults.
        services.Configure<IdentityOptions>(o =>
        {
            if (security.MaxFailedLoginAttempts > 0) o.Lockout.MaxFailedAccessAttempts = security.MaxFailedLoginAttempts;
            if (security.UserLockoutMinutes > 0) o.Lockout.DefaultLockoutTimeSpan = TimeSpan.FromMinutes(security.UserLockoutMinutes);
        });

        var sqlProvider = configuration.GetSqlProvider();
        var connectionString = configuration.GetDbConnectionString();
        var schemaName = configuration.GetSchemaName();
        services.AddDatabases(sqlProvider, connectionString);
        services.RegisterDbFactory(configuration)
            .RegisterDbSelectors()
            .RegisterCustomQueryProviders()
            .RegisterRawSqlQueries(configuration)
            .RegisterHttpClient();
        services.AddScoped<IDbInitializer, DbInitializer>();
        services.AddSingleton(sp => (IMasterDbManager)sp.GetRequiredService<IMasterDatabaseFactory>());

        services.AddEventHandling();
        services.AddExternalEventSources(configuration);
        services.RegisterWorkflows(sqlProvider, connectionString, schemaName);
        services.RegisterWorkflowsMigrator();
        services.AddAutoMapper(mc =>
        {
            mc.RegisterEventHandlingMappingProfiles();
            mc.RegisterWorkflowMappingProfiles();
            mc.RegisterBusinessLogicMappingProfiles();
            mc.RegisterIdpMappingProfiles();
        });
        services.AddSingleton<IPasswordHasher<MasterAppUser>, PasswordHasher<MasterAppUser>>();

        services.AddClusterVariants(configuration);
        services.AddSingleton(typeof(IAgentHubConnectionService<>), typeof(AgentHubConnectionService<>));
        services.AddSingleton<IAgentHubService, AgentHubService>();
        services.AddSingleton<IHostHubService, HostHubService>();
        services.AddSingleton<IDataEventHubService, DataEventHubService>();
        services.AddUserAuthentication();
        services.AddBusinessServices();
        services.AddQuartzJobs();
        services.AddHostedService<MasterBackgroundService>();
        // The IDP recogniser of queued documents runs when the Idp feature is on; it keeps its scoped
        // services for the host's lifetime, so it gets a scope of its own.
        if (MasterFeatureManager.IsIdp())
            services.AddHostedService(sp => ActivatorUtilities.CreateInstance<IdpRecognitionProcessor>(sp.CreateScope().ServiceProvider));
        services.AddSignalR();
        // A cluster keeps the data-protection keys in the database, so every node reads what another protected.
        var dataProtection = services.AddDataProtection();
        if (configuration.IsCluster())
        {
            if (sqlProvider == SqlProvider.PostgreSQL)
                dataProtection.PersistKeysToDbContext<DataProtectionKeysDbContextPostgreSql>();
            else
                dataProtection.PersistKeysToDbContext<DataProtectionKeysDbContextMsSql>();
        }
        return services;
    }

    /// <summary>
    /// The schemes of the hubs (tokens), the sign-in pipeline (Kerberos, Identity cookies) and the OpenID sign-in.
    /// </summary>
    private static void AddMasterAuthentication(this IServiceCollection services, IConfiguration configuration)
    {
        // Agents, hosts, runners and studios sign in to the hubs with the tokens IIdentityService
        // issues (HMAC over GlobalVariables.SecurityKey); WebSocket clients send them as access_token.
        var authentication = services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme);
        authentication.AddJwtBearer(o =>
        {
            o.TokenValidationParameters = new TokenValidationParameters
            {
                IssuerSigningKey = GlobalVariables.SecurityKey,
                ValidateIssuer = false,
                ValidateAudience = false,
                NameClaimType = ClaimTypes.Name,
            };
            o.Events = new JwtBearerEvents
            {
                OnMessageReceived = context =>
                {
                    if (context.Request.Query.TryGetValue("access_token", out var token))
                        context.Token = token;
                    return Task.CompletedTask;
                },
            };
        });
        // The sign-in pipeline: the scheme the Kerberos strategy authenticates with, and the Identity cookies
        // (application and external) it signs in with.
        authentication.AddKerberosAuthentication();
        authentication.AddIdentityCookies();
        // The OpenID strategy challenges the "oauth" scheme; it exists when the OAuth settings are given.
        var oauth = OpenIdAuthenticationDefaults.GetConfigurationOptions(configuration);
        if (oauth.Values.All(value => !string.IsNullOrEmpty(value)))
            authentication.AddOAuth("oauth", o =>
            {
                o.AuthorizationEndpoint = oauth["OAuth:AuthorizationEndpoint"];
                o.TokenEndpoint = oauth["OAuth:TokenEndpoint"];
                o.UserInformationEndpoint = oauth["OAuth:UserInfoEndpoint"];
                o.ClientId = oauth["OAuth:ClientId"];
                o.ClientSecret = oauth["OAuth:ClientSecret"];
                o.CallbackPath = "/signin-oauth";
                o.SignInScheme = IdentityConstants.ExternalScheme;
                o.Events.OnCreatingTicket = context => context.HttpContext.RequestServices
                    .GetRequiredService<OpenIdAuthenticationTicketHandler>().OnCreatingTicket(context);
            });
        services.AddAuthorization();
    }

    /// <summary>
    /// The application (Identity) and data-protection contexts; the master context is registered by
    /// RegisterDbFactory.
    /// </summary>
    private static void AddDatabases(this IServiceCollection services, SqlProvider sqlProvider, string connectionString)
    {
        if (sqlProvider == SqlProvider.PostgreSQL)
        {
            services.AddDbContext<ApplicationDbContextPostgreSql>(o => o.UseNpgsql(connectionString));
            services.AddDbContext<DataProtectionKeysDbContextPostgreSql>(o => o.UseNpgsql(connectionString));
            services.AddScoped<ApplicationDbContextBase>(sp => sp.GetRequiredService<ApplicationDbContextPostgreSql>());
            services.AddScoped(sp => new Lazy<DataProtectionKeysDbContextBase>(sp.GetRequiredService<DataProtectionKeysDbContextPostgreSql>));
        }
        else
        {
            services.AddDbContext<ApplicationDbContextMsSql>(o => o.UseSqlServer(connectionString));
            services.AddDbContext<DataProtectionKeysDbContextMsSql>(o => o.UseSqlServer(connectionString));
            services.AddScoped<ApplicationDbContextBase>(sp => sp.GetRequiredService<ApplicationDbContextMsSql>());
            services.AddScoped(sp => new Lazy<DataProtectionKeysDbContextBase>(sp.GetRequiredService<DataProtectionKeysDbContextMsSql>));
        }
    }

    /// <summary>
    /// Services with a single-node implementation (state in this process) and a cluster one (state in
    /// Redis): IsCluster picks the cluster ones. Both hold state, so both are singletons.
    /// </summary>
    private static void AddClusterVariants(this IServiceCollection services, IConfiguration configuration)
    {
        var isCluster = configuration.IsCluster();
        (Type Service, Type SingleNode, Type Cluster)[] variants =
        [
            (typeof(IMasterLockProvider), typeof(InMemoryLockProvider), typeof(RedisLockProvider)),
            (typeof(IAgentLocker), typeof(LocalAgentLocker), typeof(RedisAgentLocker)),
            (typeof(ISignInStateService), typeof(SignInStateDictionaryService), typeof(SignInStateRedisService)),
            (typeof(IUserActivityService), typeof(UserActivitySingleNodeService), typeof(UserActivityRedisService)),
            (typeof(IAgentInfoStorageService), typeof(AgentInfoStorageService), typeof(AgentInfoClusterStorageService)),
            (typeof(IHostInfoStorageService), typeof(HostInfoStorageService), typeof(HostInfoClusterStorageService)),
            (typeof(IRunnerInfoStorageService), typeof(RunnerInfoStorageService), typeof(RunnerInfoClusterStorageService)),
            (typeof(IStudioInfoStorageService), typeof(StudioInfoStorageService), typeof(StudioInfoClusterStorageService)),
        ];
        foreach (var (service, singleNode, cluster) in variants)
            services.AddSingleton(service, isCluster ? cluster : singleNode);

        var rtspBaseUrl = configuration.GetRtspConnectionString();
        if (isCluster)
        {
            services.AddSingleton<IConnectionMultiplexer>(_ => ConnectionMultiplexer.Connect(configuration.GetRedisConnectionString()));
            services.AddSingleton<IStreamRegistry>(sp => new AgentRedisStreamRegistry(sp.GetRequiredService<IConnectionMultiplexer>(),
                Environment.MachineName, configuration, sp.GetRequiredService<ILoggerFactory>()));
        }
        else
        {
            services.AddSingleton<IStreamRegistry>(sp => new AgentSingleStreamRegistry(rtspBaseUrl, sp.GetRequiredService<ILoggerFactory>()));
        }
    }

    /// <summary>
    /// The sign-in pipeline (GalmeRo.UserAuthentication and its Core): the strategies in the order the method manager offers them and the
    /// observers of every attempt. The managers are found by the I&lt;ClassName&gt; scan.
    /// </summary>
    private static void AddUserAuthentication(this IServiceCollection services)
    {
        services.AddScoped<IAuthenticationStrategy, DefaultAuthenticationStrategy>();
        services.AddScoped<IAuthenticationStrategy, LdapAuthenticationStrategy>();
        services.AddScoped<IAuthenticationStrategy, LocalActiveDirectoryAuthenticationStrategy>();
        services.AddScoped<IAuthenticationStrategy, KerberosAuthenticationStrategy>();
        services.AddScoped<IAuthenticationStrategy, WindowsAutoLogonAuthenticationStrategy>();
        services.AddScoped<IAuthenticationStrategy, OpenIdAuthenticationStrategy>();
        services.AddScoped<IAuthenticationPipelineObserver, AuthenticationPipelineAuditObserver>();
        services.AddScoped<IAuthenticationPipelineObserver, AuthenticationPipelineLoggerObserver>();
        services.AddSingleton<IDesktopSsoService, DesktopSsoService>();
        services.AddSingleton<OpenIdAuthenticationTicketHandler>();
        services.AddSingleton<KerberosAuthTicketValidator>();
    }

    /// <summary>
    /// Registers each class of the parts under its I&lt;ClassName&gt; interface, scoped, unless
    /// something registered that interface already; caches, cancellation tokens and the PDF reader's shared library hold state for the whole process.
    /// </summary>
    private static void AddBusinessServices(this IServiceCollection services)
    {
        services.AddSingleton(typeof(IMemoryCacheService<>), typeof(MemoryCacheService<>));
        services.AddSingleton<IMasterUserCacheService, MasterUserCacheService>();
        services.AddSingleton<ICancellationService, CancellationService>();
        services.AddSingleton<IPdfReader, DocnetPdfReader>();
        services.AddSingleton<IdentityErrorDescriber>();
        services.AddSingleton(GlobalVariables.SecurityKey);
        services.AddScoped<ISymmetricAlgorithm, AdvancedEncryptionStandard>();
        services.AddSingleton<IdpConfiguration>();
        services.AddScoped<IRpaParameterListService, ParameterListService>();
        services.AddScoped<IdpImagePipelineBuilder>();
        services.AddScoped<LdapProvider>();
        services.AddScoped<ActiveDirectoryProvider>();

        var types = typeof(MasterStartup).Assembly.GetTypes()
            .Where(t => t.IsClass && !t.IsAbstract && !t.IsNested && !IsMadeByItsCallers(t) && !typeof(Hub).IsAssignableFrom(t) &&
                        (t.Namespace?.StartsWith("GalmeRo.") == true || t.Namespace?.StartsWith("Master.") == true));
        foreach (var type in types)
        {
            var service = type.GetInterfaces()
                .Select(i => i.IsGenericType ? i.GetGenericTypeDefinition() : i)
                .FirstOrDefault(i => i.Name == "I" + type.Name);
            if (service == null || services.Any(d => d.ServiceType == service))
                continue;
            services.AddScoped(service, type);
        }
    }

    /// <summary>
    /// Classes whose every constructor takes a value (text, number, stream, entity) are made with new
    /// by their callers, not resolved as services.
    /// </summary>
    private static bool IsMadeByItsCallers(Type type) =>
        type.GetConstructors().All(c => c.GetParameters().Any(p =>
            p.ParameterType == typeof(string) || p.ParameterType.IsValueType || typeof(Stream).IsAssignableFrom(p.ParameterType) ||
            typeof(Delegate).IsAssignableFrom(p.ParameterType) || p.ParameterType.Namespace?.EndsWith(".Models.Entities") == true ||
            p.ParameterType.Namespace?.EndsWith(".SerializationTypes") == true));

    /// <summary>
    /// The background jobs of BusinessLogic/QuartzJobs with their own keys; the fire-and-forget and
    /// scheduler jobs are stored durable and triggered by IQuartzService and ISchedulerService.
    /// </summary>
    private static void AddQuartzJobs(this IServiceCollection services)
    {
        services.AddQuartz(q =>
        {
            AddRepeatingJob<CheckQueueItemsTimeOutJob>(q, CheckQueueItemsTimeOutJob.Key, TimeSpan.FromMinutes(1));
            AddRepeatingJob<CheckConfirmationResponsesJob>(q, CheckConfirmationResponsesJob.Key, TimeSpan.FromMinutes(1));
            AddRepeatingJob<CheckRobotLicensesValidityJob>(q, CheckRobotLicensesValidityJob.Key, TimeSpan.FromHours(1));
            AddRepeatingJob<CheckWorkItemsValidityJob>(q, CheckWorkItemsValidityJob.Key, TimeSpan.FromMinutes(1));
            AddRepeatingJob<CheckWorkingAgentsJob>(q, CheckWorkingAgentsJob.Key, TimeSpan.FromMinutes(1));
            AddRepeatingJob<CleanUpMemoryJob>(q, CleanUpMemoryJob.Key, TimeSpan.FromHours(1));
            AddRepeatingJob<RunWorkItemsFromQueuesJob>(q, RunWorkItemsFromQueuesJob.Key, TimeSpan.FromSeconds(10));
            q.AddJob<StopWorkItemByTimeoutJob>(j => j.WithIdentity(StopWorkItemByTimeoutJob.Key).StoreDurably());
            q.AddJob<SchedulerJob>(j => j.WithIdentity(SchedulerJob.Key).StoreDurably());
        });
        services.AddQuartzHostedService(o => o.WaitForJobsToComplete = true);
    }

    private static void AddRepeatingJob<TJob>(IServiceCollectionQuartzConfigurator q, JobKey key, TimeSpan interval) where TJob : IJob
    {
        q.AddJob<TJob>(j => j.WithIdentity(key));
        q.AddTrigger(t => t.ForJob(key).StartNow().WithSimpleSchedule(s => s.WithInterval(interval).RepeatForever()));
    }
}

/// <summary>
/// What the start runs beside the requests: frees the resources of a previous run, puts the stored
/// schedules on the scheduler, loads the custom activity plug-ins, then keeps the cleaner going until
/// the host stops.
/// </summary>
public sealed class MasterBackgroundService(IServiceScopeFactory scopeFactory) : BackgroundService
{
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        using var scope = scopeFactory.CreateScope();
        await scope.ServiceProvider.GetRequiredService<IFreeResourcesService>().StartAsync();
        await scope.ServiceProvider.GetRequiredService<ISchedulerService>().CheckScheduleAsync();
        scope.ServiceProvider.GetRequiredService<GalmeRo.Workflows.Services.Contracts.IWorkflowService>().RegisterCustomActivities();
        await scope.ServiceProvider.GetRequiredService<ICleanerHostedService>().ExecuteAsync(stoppingToken);
    }
}
