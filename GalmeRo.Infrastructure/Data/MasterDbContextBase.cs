/*
 * EF Core context over the master database: it maps the entities of agents, projects, work,
 * queues, IDP, NuGet, workflows, events, settings, views and the Identity account tables, and
 * exposes them through the IMasterDataBase helpers. Reads take their includes from an
 * IEntitySelector for the entity when the context's services have one; CountAsync also narrows
 * rows with ToSecureQuery for the acting user. Writes stay tracked until CommitAsync saves them
 * and commits any open transaction. CleanUp, Wipe and the seed methods run provider-specific raw
 * SQL and reinsert the seed rows from Constants.
 */
using System.Data;
using System.Linq.Expressions;
using System.Text.Json;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.FeatureManagement;
using GalmeRo.Common.Common;
using GalmeRo.Common.Comparers;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.Exceptions;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Idp.Entities;
using GalmeRo.Common.Models.Interfaces;
using GalmeRo.Common.UserAuth;
using GalmeRo.EventHandling.Core.Data.Models;
using GalmeRo.IDP.Core.Models.Entities;
using GalmeRo.Infrastructure.EntityFramework;
using GalmeRo.Infrastructure.UserAuth;
using GalmeRo.NuGetServer.Core.Entities;
using GalmeRo.Workflows.Core.Data.Models;

namespace GalmeRo.Infrastructure.Data;

/// <summary>
/// The master database: one pooled session per unit of work (see IMasterDatabaseFactory). The
/// provider subclasses add what differs per database (the Quartz tables, PostgreSQL types).
/// </summary>
public class MasterDbContextBase : DbContext, IMasterDataBase
{
    /// <summary>
    /// Acting user cache; null until set or first read through User, and filled with the system
    /// user by InsertMissingSeedData when still null.
    /// </summary>
    private IMasterUser _user;

    public MasterDbContextBase(DbContextOptions options) : base(options)
    {
    }

    /// <summary>
    /// The acting user; when none was given, the IMasterUser of the context's services.
    /// </summary>
    public IMasterUser User
    {
        // Resolved once from the context's service provider and kept; a later set replaces it.
        get => _user ??= this.GetService<IMasterUser>();
        set => _user = value;
    }

    public bool SkipPermissionCheckInterceptor { get; set; }

    public DbSet<ConnectedHost> ConnectedHosts => Set<ConnectedHost>();

    /// <summary>
    /// A transaction begun here is the one CommitAsync commits after saving.
    /// </summary>
    public IDbContextTransaction BeginTransaction(IsolationLevel isolationLevel)
        => Database.BeginTransaction(isolationLevel);

    /// <summary>
    /// Resolves any registered service by type from the context's service provider, not only
    /// repositories.
    /// </summary>
    public TService GetRepository<TService>() where TService : class
        => this.GetService<TService>();

    public async Task<TEntity?> GetByIdAsync<TEntity>(long id, QueryInclude<TEntity>? thenInclude = null,
        CancellationToken cancellationToken = default)
        where TEntity : class, IEntity
    {
        // GetService<T>() throws when no selector is registered for the entity, unlike the lookup
        // in WithInclude, which falls back to the plain set.
        var entitySelector = this.GetService<IEntitySelector<TEntity>>();
        thenInclude ??= QueryInclude<TEntity>.Default();
        // With no include given the default is used; the caller's Includes replace the selector's
        // own only when UseDefault is false.
        if (!thenInclude.UseDefault)
        {
            entitySelector.Include = thenInclude.Includes;
        }

        // The selector gets this context's set and does the lookup and includes itself.
        return await entitySelector.GetById(id, Set<TEntity>(), cancellationToken);
    }

    public async Task<TEntity> GetByIdOrThrowAsync<TEntity>(long id, QueryInclude<TEntity>? thenInclude = null,
        CancellationToken cancellationToken = default)
        where TEntity : class, IEntity
    {
        // A missing id throws ItemNotFoundException naming the entity type and the id instead of
        // returning null.
        return await GetByIdAsync(id, thenInclude, cancellationToken)
               ?? throw new ItemNotFoundException(typeof(TEntity), id);
    }

    /// <summary>
    /// Includes go through WithInclude; with several matches, which one comes first is up to the
    /// database, as no ordering is applied.
    /// </summary>
    public Task<TEntity?> FindAsync<TEntity>(Expression<Func<TEntity, bool>> predicate, QueryInclude<TEntity>? include = null)
        where TEntity : class
        => WithInclude(Set<TEntity>(), include).FirstOrDefaultAsync(predicate);

    /// <summary>
    /// Takes an EF include chain directly, so no entity selector is involved.
    /// </summary>
    public Task<TEntity?> FindAsync<TEntity>(Expression<Func<TEntity, bool>> predicate,
        Func<IQueryable<TEntity>, IIncludableQueryable<TEntity, object>> include)
        where TEntity : class
        => include(Set<TEntity>()).FirstOrDefaultAsync(predicate);

    /// <summary>
    /// Throws ItemNotFoundException with the type only, as there is no id to name.
    /// </summary>
    public async Task<TEntity> FindOrThrowAsync<TEntity>(Expression<Func<TEntity, bool>> predicate, QueryInclude<TEntity>? include = null)
        where TEntity : class
    {
        return await FindAsync(predicate, include) ?? throw new ItemNotFoundException(typeof(TEntity));
    }

    /// <summary>
    /// Returns an unexecuted query; a null predicate gives every row, with includes applied.
    /// </summary>
    public IQueryable<TEntity> FindAll<TEntity>(Expression<Func<TEntity, bool>>? predicate = null, QueryInclude<TEntity>? include = null)
        where TEntity : class
    {
        var query = WithInclude(Set<TEntity>(), include);
        return predicate == null ? query : query.Where(predicate);
    }

    /// <summary>
    /// Include-chain overloads apply the chain as given and skip the entity selector.
    /// </summary>
    public IQueryable<TEntity> FindAll<TEntity>(Expression<Func<TEntity, bool>> predicate,
        Func<IQueryable<TEntity>, IIncludableQueryable<TEntity, object>> include)
        where TEntity : class
        => include(Set<TEntity>()).Where(predicate);

    public IQueryable<TEntity> FindAll<TEntity>(Func<IQueryable<TEntity>, IIncludableQueryable<TEntity, object>> include)
        where TEntity : class
        => include(Set<TEntity>());

    /// <summary>
    /// The caller composes the query on the raw set; nothing runs here.
    /// </summary>
    public IQueryable<TEntity> Query<TEntity>(Func<IQueryable<TEntity>, IQueryable<TEntity>> query) where TEntity : class
        => query(Set<TEntity>());

    /// <summary>
    /// The function runs its own query; its task is returned without awaiting.
    /// </summary>
    public Task<TResponse> QueryAsync<TEntity, TResponse>(Func<IQueryable<TEntity>, Task<TResponse>> func) where TEntity : class
        => func(Set<TEntity>());

    /// <summary>
    /// Runs on the raw set, without ToSecureQuery, so access groups do not narrow the check.
    /// </summary>
    public Task<bool> AnyAsync<TEntity>(Expression<Func<TEntity, bool>> predicate) where TEntity : class
        => Set<TEntity>().AnyAsync(predicate);

    /// <summary>
    /// Counts the rows the given user (by default the session's user) may read.
    /// </summary>
    public Task<int> CountAsync<TEntity>(Expression<Func<TEntity, bool>> predicate, IMasterUser? customUser = null,
        CancellationToken cancellationToken = default)
        where TEntity : class, IEntity
        => Set<TEntity>()
            .ToSecureQuery(customUser ?? User, this.GetService<IFeatureManager>())
            .CountAsync(predicate, cancellationToken);

    /// <summary>
    /// Only marks the entity as Added; nothing is written until a save, and the same instance is
    /// returned so generated keys appear on it afterwards.
    /// </summary>
    public TEntity Insert<TEntity>(TEntity entity) where TEntity : class
    {
        Add(entity);
        return entity;
    }

    /// <summary>
    /// Marks every entity as Added; written on the next save.
    /// </summary>
    public void InsertRange<TEntity>(IEnumerable<TEntity> entities) where TEntity : class
        => AddRange(entities);

    /// <summary>
    /// Marks the entity Deleted synchronously; the row goes on the next save.
    /// </summary>
    public Task RemoveAsync<TEntity>(TEntity entity) where TEntity : class
    {
        Remove(entity);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Deletes in the database at once, bypassing the change tracker and any pending CommitAsync,
    /// and returns the number of rows deleted.
    /// </summary>
    public Task<int> ExecuteDeleteAsync<TEntity>(Func<IQueryable<TEntity>, IQueryable<TEntity>> query) where TEntity : class
        => query(Set<TEntity>()).ExecuteDeleteAsync();

    /// <summary>
    /// The SQL comes from the IRawSqlQuery registered for the parameter type.
    /// </summary>
    public async Task ExecuteSqlRawQueryAsync<TParams>(TParams parameters) where TParams : IRawSqlQueryParametersObject
    {
        var rawSqlQuery = this.GetService<IRawSqlQuery<TParams>>();
        // ExecuteSqlAsync sends the formattable query's arguments as parameters instead of
        // splicing them into the text.
        await Database.ExecuteSqlAsync(rawSqlQuery.GetQueryString(parameters));
    }

    public async Task CommitAsync(CancellationToken cancellationToken = default)
    {
        // Saving first puts the changes inside the open transaction before it is committed;
        // without a transaction the save alone writes them.
        await SaveChangesAsync(cancellationToken);
        // Only a transaction begun earlier, for example through BeginTransaction, is committed.
        if (Database.CurrentTransaction != null)
        {
            await Database.CurrentTransaction.CommitAsync(cancellationToken);
        }
    }

    /// <summary>
    /// Saves without committing, so an open transaction stays open for further changes or
    /// CommitAsync.
    /// </summary>
    public Task SaveChangesWithoutTransactionCommitAsync() => SaveChangesAsync();

    /// <summary>
    /// Deletes the rows of every table of this database (the Quartz tables included), keeping the
    /// accounts of the application database (users, roles, claims, password history). The work is
    /// done before the task is returned.
    /// </summary>
    public Task CleanUp()
    {
        DeleteAllRows(includeApplicationTables: false);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Deletes the rows of every table this context maps, the accounts included; the schema and the
    /// migrations history stay. The work is done before the task is returned.
    /// </summary>
    public Task Wipe()
    {
        DeleteAllRows(includeApplicationTables: true);
        return Task.CompletedTask;
    }

    public Task CleanUpAndRestoreSeedData()
    {
        // Deletes the same rows as CleanUp, so every seed id is missing afterwards and all seed
        // rows are inserted again.
        DeleteAllRows(includeApplicationTables: false);
        InsertMissingSeedData();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Inserts the seed rows of Constants whose ids are missing; existing rows are left as they are.
    /// </summary>
    public Task EnsureSeedData()
    {
        // Calling it again adds nothing once every seed id exists.
        InsertMissingSeedData();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Applies pending migrations; the account tables are excluded from them, so migrations neither
    /// create nor change those tables.
    /// </summary>
    public void Migrate() => Database.Migrate();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);

        // Each step registers its own entities; all of them run before the nullability pass below,
        // which has to see every entity type.
        ConfigureAccessGroups(modelBuilder);
        ConfigureAgentsAndHosts(modelBuilder);
        ConfigureProjects(modelBuilder);
        ConfigureWork(modelBuilder);
        ConfigureQueues(modelBuilder);
        ConfigureDependencies(modelBuilder);
        ConfigureIdp(modelBuilder);
        ConfigureNuget(modelBuilder);
        ConfigureWorkflows(modelBuilder);
        ConfigureEvents(modelBuilder);
        ConfigureSettings(modelBuilder);
        ConfigureViews(modelBuilder);
        ConfigureApplicationTables(modelBuilder);

        // Strings and arrays are optional unless marked [Required]: the services leave many of them
        // unset (e.g. WorkItem.ExecutionResult until the work ends, the audit fields without a
        // user, the Path of the database warehouse).
        foreach (var entityType in modelBuilder.Model.GetEntityTypes())
        {
            // Only declared properties, so an inherited property is handled at the type that
            // declares it.
            foreach (var property in entityType.GetDeclaredProperties())
            {
                // Keys and foreign keys keep their nullability, as do properties with [Required].
                if ((property.ClrType == typeof(string) || property.ClrType.IsArray)
                    && !property.IsKey()
                    && !property.IsForeignKey()
                    && property.PropertyInfo?.IsDefined(typeof(System.ComponentModel.DataAnnotations.RequiredAttribute), true) != true)
                {
                    // For example CustomEventType.Name, a non-nullable string without [Required],
                    // becomes a nullable column.
                    property.IsNullable = true;
                }
            }
        }

        // HasData puts the seed rows into migrations; InsertMissingSeedData reinserts the same
        // Constants lists after a cleanup.
        modelBuilder.Entity<WarehouseSetting>().HasData(Constants.DefaultWarehouseSettings);
        modelBuilder.Entity<IdpLanguageOption>().HasData(Constants.IdpLanguageOptionsDictionary);
        modelBuilder.Entity<WorkQueue>().HasData(Constants.DefaultWorkQueues);
    }

    private static void ConfigureAccessGroups(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<AccessGroup>(entity =>
        {
            // Many-to-many through an explicit link entity; the composite key of both ids allows
            // one link per pair.
            entity.HasMany(group => group.AgentGroups)
                .WithMany(agentGroup => agentGroup.AccessGroups)
                .UsingEntity<AccessGroupToAgentGroup>(
                    link => link.HasOne(x => x.AgentGroup).WithMany(agentGroup => agentGroup.AccessGroupToAgentGroups)
                        .HasForeignKey(x => x.AgentGroupId),
                    link => link.HasOne(x => x.AccessGroup).WithMany(group => group.AccessGroupToAgentGroups)
                        .HasForeignKey(x => x.AccessGroupId),
                    link =>
                    {
                        link.HasKey(x => new { x.AccessGroupId, x.AgentGroupId });
                        // Id is not part of the key but is still generated on insert.
                        link.Property(x => x.Id).ValueGeneratedOnAdd();
                    });

            // WithMany() without a navigation: UserGroup reaches its access groups only through
            // the link rows.
            entity.HasMany(group => group.UserGroups)
                .WithMany()
                .UsingEntity<AccessGroupToUserGroup>(
                    link => link.HasOne(x => x.UserGroup).WithMany(userGroup => userGroup.AccessGroupToUserGroups)
                        .HasForeignKey(x => x.UserGroupId),
                    link => link.HasOne(x => x.AccessGroup).WithMany(group => group.AccessGroupToUserGroups)
                        .HasForeignKey(x => x.AccessGroupId),
                    link =>
                    {
                        link.HasKey(x => new { x.AccessGroupId, x.UserGroupId });
                        link.Property(x => x.Id).ValueGeneratedOnAdd();
                    });
        });

        modelBuilder.Entity<UserGroup>(entity =>
        {
            entity.HasMany(group => group.UserGroupUsers).WithOne(user => user.UserGroup).HasForeignKey(user => user.UserGroupId);
            entity.HasMany(group => group.UserGroupAdmins).WithOne(admin => admin.UserGroup).HasForeignKey(admin => admin.UserGroupId);
        });
        // Entities listed without configuration are mapped by convention.
        modelBuilder.Entity<UserGroupUser>();
        modelBuilder.Entity<UserGroupAdmin>();
        modelBuilder.Entity<AdminHistory>();
        modelBuilder.Entity<AuditLog>();
        modelBuilder.Entity<EmployeeCard>();
        modelBuilder.Entity<UserActivity>();
        modelBuilder.Entity<UserSettings>();
        modelBuilder.Entity<CredentialInfo>();
    }

    private static void ConfigureAgentsAndHosts(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<Agent>(entity =>
        {
            // The details share the Agent row.
            entity.HasOne(agent => agent.Detailed).WithOne().HasForeignKey<DetailedAgent>(detailed => detailed.Id);
            // Required, so each Agent always has its DetailedAgent part in the same row.
            entity.Navigation(agent => agent.Detailed).IsRequired();
            entity.HasOne(agent => agent.Host).WithMany().HasForeignKey(agent => agent.HostId);
            entity.HasOne(agent => agent.CurrentWorkItem).WithMany().HasForeignKey(agent => agent.CurrentWorkItemId);

            entity.HasMany(agent => agent.AgentGroups)
                .WithMany(group => group.Agents)
                .UsingEntity<AgentGroupAgent>(
                    link => link.HasOne(x => x.AgentGroup).WithMany(group => group.AgentGroupAgents)
                        .HasForeignKey(x => x.AgentGroupId),
                    link => link.HasOne(x => x.Agent).WithMany(agent => agent.AgentGroupAgents)
                        .HasForeignKey(x => x.AgentId),
                    link =>
                    {
                        link.HasKey(x => new { x.AgentId, x.AgentGroupId });
                        link.Property(x => x.Id).ValueGeneratedOnAdd();
                    });
        });
        // Mapped to the Agent table, which splits that row between Agent and DetailedAgent through
        // the one-to-one on Id above.
        modelBuilder.Entity<DetailedAgent>().ToTable(nameof(Agent));
        modelBuilder.Entity<AgentGroup>();

        modelBuilder.Entity<AgentParameter>(entity =>
        {
            // Composite key: one value per parameter and agent.
            entity.HasKey(parameter => new { parameter.ParameterId, parameter.AgentId });
            entity.HasOne(parameter => parameter.RpaParameter).WithMany(rpaParameter => rpaParameter.AgentParameter)
                .HasForeignKey(parameter => parameter.ParameterId);
            entity.HasOne(parameter => parameter.Agent).WithMany().HasForeignKey(parameter => parameter.AgentId);
        });

        // AgentAdminFacade writes the AgentFacade table; AgentFacade reads it under the access-group
        // filter, so it is mapped to the table as to a view.
        modelBuilder.Entity<AgentAdminFacade>(entity =>
        {
            entity.ToTable("AgentFacade");
            entity.HasOne(facade => facade.Agent).WithOne().HasForeignKey<AgentAdminFacade>(facade => facade.Id);
            entity.HasOne(facade => facade.AccessGroup).WithMany().HasForeignKey(facade => facade.AccessGroupId);
            // The writable facade and the read view share their Id one to one.
            entity.HasOne(facade => facade.Facade).WithOne().HasForeignKey<AgentFacade>(facade => facade.Id);
        });
        modelBuilder.Entity<AgentFacade>(entity =>
        {
            // ToView keeps migrations from creating anything for it; it reads the same AgentFacade
            // table the admin facade writes.
            entity.ToView("AgentFacade");
            entity.HasOne(facade => facade.Agent).WithOne().HasForeignKey<AgentFacade>(facade => facade.Id);
            entity.HasOne(facade => facade.AccessGroup).WithMany().HasForeignKey(facade => facade.AccessGroupId);
        });

        modelBuilder.Entity<Host>();
        // The host facade follows the agent facade: a mapped table for writing and a view of the
        // same table for reading.
        modelBuilder.Entity<HostAdminFacade>(entity =>
        {
            entity.ToTable("HostFacade");
            entity.HasOne(facade => facade.Host).WithOne().HasForeignKey<HostAdminFacade>(facade => facade.Id);
            entity.HasOne(facade => facade.AccessGroup).WithMany().HasForeignKey(facade => facade.AccessGroupId);
            entity.HasOne(facade => facade.Facade).WithOne().HasForeignKey<HostFacade>(facade => facade.Id);
        });
        modelBuilder.Entity<HostFacade>(entity =>
        {
            entity.ToView("HostFacade");
            entity.HasOne(facade => facade.Host).WithOne().HasForeignKey<HostFacade>(facade => facade.Id);
            entity.HasOne(facade => facade.AccessGroup).WithMany().HasForeignKey(facade => facade.AccessGroupId);
        });

        modelBuilder.Entity<ConnectedHost>().ToTable(nameof(ConnectedHost));
        modelBuilder.Entity<AgentSession>();
    }

    private static void ConfigureProjects(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<RpaProject>(entity =>
        {
            // Two relationships to versions, so each names its side: ActiveVersion has no inverse,
            // ProjectVersions pairs with Project.
            entity.HasOne(project => project.ActiveVersion).WithMany().HasForeignKey(project => project.ActiveVersionId);
            entity.HasMany(project => project.ProjectVersions).WithOne(version => version.Project)
                .HasForeignKey(version => version.ProjectId);
        });
        // FileData is owned and stored in the version's own row.
        modelBuilder.Entity<RpaProjectVersion>(entity => entity.OwnsOne(version => version.FileData));

        modelBuilder.Entity<RpaProjectTemplate>(entity =>
        {
            // Same pattern as projects: the active version has no inverse, the version list pairs
            // with ProjectTemplate.
            entity.HasOne(template => template.ActiveVersion).WithMany().HasForeignKey(template => template.ActiveVersionId);
            entity.HasMany(template => template.TemplateVersions).WithOne(version => version.ProjectTemplate)
                .HasForeignKey(version => version.ProjectTemplateId);
        });
        modelBuilder.Entity<RpaProjectTemplateVersion>(entity => entity.OwnsOne(version => version.FileData));

        modelBuilder.Entity<RpaParameter>();
    }

    private static void ConfigureWork(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<WorkQueue>();
        modelBuilder.Entity<WorkQueueRobotLicense>();
        modelBuilder.Entity<WorkDefinition>();
        modelBuilder.Entity<WorkDefinitionParameter>();
        // Logs has no navigation back to WorkItem; the link is WorkItemLog.WorkItemId.
        modelBuilder.Entity<WorkItem>(entity =>
        {
            entity.HasOne(item => item.Agent).WithMany().HasForeignKey(item => item.AgentId);
            entity.HasOne(item => item.ProjectVersion).WithMany().HasForeignKey(item => item.ProjectVersionId);
            entity.HasMany(item => item.Logs).WithOne().HasForeignKey(log => log.WorkItemId);
        });
        modelBuilder.Entity<WorkItemLog>();
        modelBuilder.Entity<ScheduleDefinition>();
        modelBuilder.Entity<Scheduler>();
        modelBuilder.Entity<BackgroundProcess>();
        modelBuilder.Entity<RobotLicense>();
        modelBuilder.Entity<LicenseUtilization>();
        modelBuilder.Entity<MasterLicense>();
        modelBuilder.Entity<MasterLicenseConfig>();
    }

    private static void ConfigureQueues(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<DataQueue>();
        modelBuilder.Entity<DataQueueItem>(entity =>
        {
            entity.HasOne(item => item.Queue).WithMany(queue => queue.Items).HasForeignKey(item => item.DataQueueId);
            // Join table without a CLR type; its key is the pair of foreign key columns named
            // here.
            entity.HasMany(item => item.AttachmentFiles)
                .WithMany(file => file.DataQueueItems)
                .UsingEntity("DataQueueItemAttachmentFileLinks",
                    link => link.HasKey("AttachmentFilesId", "DataQueueItemsId"));
        });
        modelBuilder.Entity<DataQueueItemAttachmentFile>(entity => entity.OwnsOne(file => file.FileData));
    }

    private static void ConfigureDependencies(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<Dependency>();
        // FileData is owned and stored in the version's own row.
        modelBuilder.Entity<DependencyVersion>(entity => entity.OwnsOne(version => version.FileData));
        modelBuilder.Entity<DependencyAuthor>();
        modelBuilder.Entity<DependencyLicense>();
        modelBuilder.Entity<DependencyTag>();
        modelBuilder.Entity<DependencyToTag>();
        modelBuilder.Entity<DependencyVersionToAuthor>();
    }

    private static void ConfigureIdp(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<IdpTemplate>();
        modelBuilder.Entity<IdpTemplateSample>();
        modelBuilder.Entity<IdpTemplatesLanguage>();
        modelBuilder.Entity<IdpLanguageOption>();
        modelBuilder.Entity<IdpProcess>();
        modelBuilder.Entity<IdpQueueItem>();
        modelBuilder.Entity<IdpFile>();
    }

    private static void ConfigureNuget(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<NugetPackage>(entity =>
        {
            // Join tables without CLR types, each with an explicit table name.
            entity.HasMany(package => package.Authors).WithMany(author => author.Packages).UsingEntity("NugetAuthorLinks");
            entity.HasMany(package => package.Tags).WithMany(tag => tag.Packages).UsingEntity("NugetTagLinks");
        });
        modelBuilder.Entity<NugetAuthor>();
        modelBuilder.Entity<NugetTag>();
        modelBuilder.Entity<NugetLicense>();
        modelBuilder.Entity<NugetFile>(entity => entity.OwnsOne(file => file.FileData));
        modelBuilder.Entity<NugetApiKey>();
        modelBuilder.Entity<NugetPackageDependency>();
        modelBuilder.Entity<NugetPackageType>();
        modelBuilder.Entity<NugetTargetFramework>();
        modelBuilder.Entity<PersonalAccessToken>();
    }

    private static void ConfigureWorkflows(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<WorkflowSchema>();
        modelBuilder.Entity<WorkflowParameterSourceReference>();
        modelBuilder.Entity<WorkflowLog>();
        modelBuilder.Entity<WorkflowHistory>();
        modelBuilder.Entity<WorkflowAwaitingState>();
    }

    private static void ConfigureEvents(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<CustomEventType>();
        modelBuilder.Entity<EventSubscription>();
        modelBuilder.Entity<EventLog>();
        modelBuilder.Entity<EventHandlerLog>();
    }

    private static void ConfigureSettings(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<Setting>();
        modelBuilder.Entity<DashboardSetting>();
        modelBuilder.Entity<TableSettings>();
        modelBuilder.Entity<TableColumnSetting>();
        modelBuilder.Entity<FilterSet>();
        modelBuilder.Entity<FilterSetItem>();
        modelBuilder.Entity<FilterSetFastItem>();
        modelBuilder.Entity<StoredFilterSet>();
        modelBuilder.Entity<StoredFilterSetItem>();
        modelBuilder.Entity<WarehouseSetting>();
        modelBuilder.Entity<WarehouseSettingToEntity>();

        modelBuilder.Entity<MailAccountSettings>(entity =>
        {
            // Stored as JSON text: {"Settings":[{"Name":…,"Value":…}]}.
            entity.Property(account => account.ExtendedSettings)
                .HasConversion(
                    settings => JsonSerializer.Serialize(settings, (JsonSerializerOptions?)null),
                    json => JsonSerializer.Deserialize<ExtendedSettings>(json, (JsonSerializerOptions?)null),
                    ExtendedSettingsComparer.Instance);
            // Protocols have no navigation back to the account; the foreign key constraint gets a
            // fixed name.
            entity.HasMany(account => account.Protocols).WithOne()
                .HasForeignKey(protocol => protocol.MailAccountSettingsId)
                .HasConstraintName("MailAccountSettingProtocol");
        });
        modelBuilder.Entity<MailAccountSettingsProtocol>();
    }

    private static void ConfigureViews(ModelBuilder modelBuilder)
    {
        // Views have no tables, so migrations create nothing for them and DeleteAllRows leaves
        // them out.
        modelBuilder.Entity<AspUserViewModel>().ToView("MasterUserView");
        // ROW_NUMBER() gives bigint.
        modelBuilder.Entity<AspUserRoleViewModel>(entity =>
        {
            entity.ToView("MasterUserRoleView");
            entity.Property(row => row.Id).HasConversion<long>();
        });
        modelBuilder.Entity<TopTasksWidgetModel>().ToView("TopTasksWidgetView");
        modelBuilder.Entity<ConnectedAgentsViewModel>().ToView("ConnectedAgentsView");
        modelBuilder.Entity<WorkDefinitionAgentsViewModel>().ToView("WorkDefinitionAgentsView");
        modelBuilder.Entity<LastWorkItemsByWorkDefinitionViewModel>().ToView("LastWorkItemsByWorkDefinitionView");
        modelBuilder.Entity<Last10WorkItemsByWorkDefinitionViewModel>().ToView("Last10WorkItemsByWorkDefinitionView");
    }

    /// <summary>
    /// The account tables belong to the application (Identity) database and its migrations; they
    /// are mapped here for reading and writing only, with Identity's relationships so that rows
    /// are saved and deleted in order.
    /// </summary>
    private static void ConfigureApplicationTables(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<MasterAppUser>(entity =>
        {
            // ExcludeFromMigrations keeps the table in the model but out of this context's
            // migrations; GetTables uses that flag to keep the accounts in CleanUp.
            entity.ToTable("AspNetUsers", table => table.ExcludeFromMigrations());
            // The 256-character limits are those of Identity's own schema for these columns.
            entity.Property(user => user.UserName).HasMaxLength(256);
            entity.Property(user => user.NormalizedUserName).HasMaxLength(256);
            entity.Property(user => user.Email).HasMaxLength(256);
            entity.Property(user => user.NormalizedEmail).HasMaxLength(256);
        });
        modelBuilder.Entity<MasterAppRole>(entity =>
        {
            entity.ToTable("AspNetRoles", table => table.ExcludeFromMigrations());
            entity.Property(role => role.Name).HasMaxLength(256);
            entity.Property(role => role.NormalizedName).HasMaxLength(256);
        });
        modelBuilder.Entity<IdentityUserClaim<string>>(entity =>
        {
            entity.ToTable("AspNetUserClaims", table => table.ExcludeFromMigrations());
            // Keys and relationships are configured explicitly here, as this context does not
            // inherit Identity's model configuration.
            entity.HasKey(claim => claim.Id);
            entity.HasOne<MasterAppUser>().WithMany().HasForeignKey(claim => claim.UserId);
        });
        modelBuilder.Entity<IdentityUserRole<string>>(entity =>
        {
            entity.ToTable("AspNetUserRoles", table => table.ExcludeFromMigrations());
            entity.HasKey(userRole => new { userRole.UserId, userRole.RoleId });
            entity.HasOne<MasterAppUser>().WithMany().HasForeignKey(userRole => userRole.UserId);
            entity.HasOne<MasterAppRole>().WithMany().HasForeignKey(userRole => userRole.RoleId);
        });
        modelBuilder.Entity<IdentityUserLogin<string>>(entity =>
        {
            entity.ToTable("AspNetUserLogins", table => table.ExcludeFromMigrations());
            entity.HasKey(login => new { login.LoginProvider, login.ProviderKey });
            entity.HasOne<MasterAppUser>().WithMany().HasForeignKey(login => login.UserId);
        });
        modelBuilder.Entity<IdentityUserToken<string>>(entity =>
        {
            entity.ToTable("AspNetUserTokens", table => table.ExcludeFromMigrations());
            entity.HasKey(token => new { token.UserId, token.LoginProvider, token.Name });
            entity.HasOne<MasterAppUser>().WithMany().HasForeignKey(token => token.UserId);
        });
        modelBuilder.Entity<IdentityRoleClaim<string>>(entity =>
        {
            entity.ToTable("AspNetRoleClaims", table => table.ExcludeFromMigrations());
            entity.HasKey(claim => claim.Id);
            entity.HasOne<MasterAppRole>().WithMany().HasForeignKey(claim => claim.RoleId);
        });
        modelBuilder.Entity<PasswordHistory>(entity =>
        {
            entity.ToTable("PasswordHistories", table => table.ExcludeFromMigrations());
            // One history row per user and date.
            entity.HasKey(history => new { history.UserId, history.Date });
            entity.HasOne(history => history.User).WithMany().HasForeignKey(history => history.UserId);
        });
    }

    private IQueryable<TEntity> WithInclude<TEntity>(IQueryable<TEntity> query, QueryInclude<TEntity>? include)
        where TEntity : class
    {
        include ??= QueryInclude<TEntity>.Default();
        // This lookup returns null when no selector is registered, so the query falls back to
        // plain includes instead of throwing.
        var entitySelector = (IEntitySelector<TEntity>?)this.GetInfrastructure().GetService(typeof(IEntitySelector<TEntity>));
        if (entitySelector == null)
        {
            // Without a selector, a default include means no includes; otherwise the caller's
            // chain is applied.
            return include.UseDefault || include.Includes == null ? query : include.Includes(query);
        }

        if (!include.UseDefault)
        {
            entitySelector.Include = include.Includes;
        }

        // With a selector, its full entity graph is applied, with the caller's includes in place
        // of the defaults when given.
        return entitySelector.GetFullEntityGraph(query);
    }

    /// <summary>
    /// Tables (not views) of the model; the application's account tables only when asked.
    /// </summary>
    private List<(string Name, string? Schema)> GetTables(bool includeApplicationTables)
    {
        // Whether a table is excluded from migrations is kept only in the design-time model.
        return this.GetService<IDesignTimeModel>().Model.GetEntityTypes()
            .Where(entityType => entityType.GetTableName() != null
                                 && (includeApplicationTables || !entityType.IsTableExcludedFromMigrations()))
            .Select(entityType => (Name: entityType.GetTableName()!, Schema: entityType.GetSchema()))
            .Distinct()
            .ToList();
    }

    private void DeleteAllRows(bool includeApplicationTables)
    {
        // Names are delimited by the provider's rules, e.g. [dbo].[Agent] on SQL Server or "Agent"
        // on PostgreSQL.
        var sqlHelper = this.GetService<ISqlGenerationHelper>();
        var tables = GetTables(includeApplicationTables)
            .Select(table => sqlHelper.DelimitIdentifier(table.Name, table.Schema))
            .ToList();

        string sql;
        // On PostgreSQL one TRUNCATE lists all the tables, so references among them do not block
        // it, and RESTART IDENTITY resets their sequences; tables A and B give TRUNCATE TABLE "A",
        // "B" RESTART IDENTITY;.
        if (Database.IsNpgsql())
        {
            sql = $"TRUNCATE TABLE {string.Join(", ", tables)} RESTART IDENTITY;";
        }
        else
        {
            // SQL Server cannot truncate referenced tables: the constraints are switched off for
            // the deletes.
            sql = string.Concat(tables.Select(table => $"ALTER TABLE {table} NOCHECK CONSTRAINT ALL;\n"))
                  + string.Concat(tables.Select(table => $"DELETE FROM {table};\n"))
                  + string.Concat(tables.Select(table => $"ALTER TABLE {table} WITH CHECK CHECK CONSTRAINT ALL;\n"));
        }

        // The whole script runs as one command; on SQL Server the deletes leave identity counters
        // as they were, unlike the PostgreSQL branch.
        Database.ExecuteSqlRaw(sql);
    }

    private void InsertMissingSeedData()
    {
        // Seeds are written as the system user when no user was given.
        _user ??= SystemMasterUser.Create();

        // Each seed set is compared and saved on its own, in this order.
        InsertMissing(Constants.DefaultWarehouseSettings);
        InsertMissing(Constants.IdpLanguageOptionsDictionary);
        InsertMissing(Constants.DefaultWorkQueues);
    }

    /// <summary>
    /// Compares by Id only: a seed whose id exists with other values is left unchanged.
    /// </summary>
    private void InsertMissing<TEntity>(IEnumerable<TEntity> seeds) where TEntity : class, IEntity
    {
        // Loads every existing id of the table into memory.
        var existingIds = Set<TEntity>().Select(entity => entity.Id).ToHashSet();
        // ToObject copies the seed's values into a new instance, so the shared Constants objects
        // are not added to this context; with seeds 1, 2 and 3 and rows 1 and 3 present, only a
        // copy of seed 2 is added.
        var missing = seeds.Where(seed => !existingIds.Contains(seed.Id))
            .Select(seed => (TEntity)Entry(seed).CurrentValues.ToObject())
            .ToList();
        // Nothing missing: no save and, on SQL Server, no IDENTITY_INSERT.
        if (missing.Count == 0)
        {
            return;
        }

        // The copies keep their seed ids, so the rows are written with those explicit ids.
        Set<TEntity>().AddRange(missing);

        // Outside SQL Server the explicit ids are saved directly.
        if (!Database.IsSqlServer())
        {
            SaveChanges();
            return;
        }

        // SQL Server takes explicit identity values only with IDENTITY_INSERT on, in the same
        // session.
        var table = this.GetService<ISqlGenerationHelper>().DelimitIdentifier(
            Model.FindEntityType(typeof(TEntity))!.GetTableName()!, Model.FindEntityType(typeof(TEntity))!.GetSchema());
        // Holding the connection open keeps the SET, the save and the reset in one session;
        // otherwise EF could close and reopen it between the commands.
        Database.OpenConnection();
        try
        {
            Database.ExecuteSqlRaw($"SET IDENTITY_INSERT {table} ON;");
            SaveChanges();
            // Switched off again because SQL Server allows IDENTITY_INSERT on only one table per
            // session, and the next seed set needs it for another table.
            Database.ExecuteSqlRaw($"SET IDENTITY_INSERT {table} OFF;");
        }
        finally
        {
            // Pairs with the OpenConnection above and runs even when the save throws.
            Database.CloseConnection();
        }
    }
}
