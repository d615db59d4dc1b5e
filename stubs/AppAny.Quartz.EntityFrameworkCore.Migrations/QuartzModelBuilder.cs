// Stand-in for the AppAny.Quartz.EntityFrameworkCore.Migrations package (not served by any registry
// here): maps the 11 tables of Quartz's ADO job store (columns, keys, foreign keys and indexes as in
// Quartz's own schema scripts for PostgreSQL and SQL Server) into an EF Core model.

using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace AppAny.Quartz.EntityFrameworkCore.Migrations;

public sealed class QuartzModelBuilder
{
    private readonly ModelBuilder _modelBuilder;
    private bool _sqlServer;
    private string _prefix = string.Empty;
    private string? _schema;

    public QuartzModelBuilder(ModelBuilder modelBuilder)
    {
        _modelBuilder = modelBuilder;
    }

    /// <summary>
    /// PostgreSQL: lower-case names, text columns. SQL Server: upper-case names, nvarchar columns.
    /// </summary>
    internal QuartzModelBuilder Map(bool sqlServer, string prefix, string? schema)
    {
        _sqlServer = sqlServer;
        _prefix = prefix;
        _schema = schema;

        _modelBuilder.Entity<QuartzJobDetail>(entity =>
        {
            Table(entity, "job_details");
            entity.HasKey(x => new { x.SchedulerName, x.JobName, x.JobGroup });
            SchedulerName(entity, x => x.SchedulerName);
            Column(entity, x => x.JobName, "job_name", "text", "nvarchar(150)");
            Column(entity, x => x.JobGroup, "job_group", "text", "nvarchar(150)");
            Column(entity, x => x.Description, "description", "text", "nvarchar(250)");
            Column(entity, x => x.JobClassName, "job_class_name", "text", "nvarchar(250)");
            Column(entity, x => x.IsDurable, "is_durable", "bool", "bit");
            Column(entity, x => x.IsNonConcurrent, "is_nonconcurrent", "bool", "bit");
            Column(entity, x => x.IsUpdateData, "is_update_data", "bool", "bit");
            Column(entity, x => x.RequestsRecovery, "requests_recovery", "bool", "bit");
            Column(entity, x => x.JobData, "job_data", "bytea", "varbinary(max)");
            Index(entity, "idx_qrtz_j_req_recovery", x => x.RequestsRecovery);
        });

        _modelBuilder.Entity<QuartzTrigger>(entity =>
        {
            Table(entity, "triggers");
            TriggerKey(entity);
            Column(entity, x => x.JobName, "job_name", "text", "nvarchar(150)");
            Column(entity, x => x.JobGroup, "job_group", "text", "nvarchar(150)");
            Column(entity, x => x.Description, "description", "text", "nvarchar(250)");
            Column(entity, x => x.NextFireTime, "next_fire_time", "bigint", "bigint");
            Column(entity, x => x.PreviousFireTime, "prev_fire_time", "bigint", "bigint");
            Column(entity, x => x.Priority, "priority", "integer", "int");
            Column(entity, x => x.TriggerState, "trigger_state", "text", "nvarchar(16)");
            Column(entity, x => x.TriggerType, "trigger_type", "text", "nvarchar(8)");
            Column(entity, x => x.StartTime, "start_time", "bigint", "bigint");
            Column(entity, x => x.EndTime, "end_time", "bigint", "bigint");
            Column(entity, x => x.CalendarName, "calendar_name", "text", "nvarchar(200)");
            Column(entity, x => x.MisfireInstruction, "misfire_instr", "smallint", "int");
            Column(entity, x => x.JobData, "job_data", "bytea", "varbinary(max)");
            entity.HasOne<QuartzJobDetail>().WithMany()
                .HasForeignKey(x => new { x.SchedulerName, x.JobName, x.JobGroup })
                .OnDelete(DeleteBehavior.NoAction);
            Index(entity, "idx_qrtz_t_next_fire_time", x => x.NextFireTime);
            Index(entity, "idx_qrtz_t_state", x => x.TriggerState);
            Index(entity, "idx_qrtz_t_nft_st", x => new { x.NextFireTime, x.TriggerState });
        });

        _modelBuilder.Entity<QuartzSimpleTrigger>(entity =>
        {
            Table(entity, "simple_triggers");
            TriggerKey(entity);
            Column(entity, x => x.RepeatCount, "repeat_count", "bigint", "int");
            Column(entity, x => x.RepeatInterval, "repeat_interval", "bigint", "bigint");
            Column(entity, x => x.TimesTriggered, "times_triggered", "bigint", "int");
            TriggerForeignKey(entity);
        });

        _modelBuilder.Entity<QuartzSimplePropertyTrigger>(entity =>
        {
            Table(entity, "simprop_triggers");
            TriggerKey(entity);
            Column(entity, x => x.StringProperty1, "str_prop_1", "text", "nvarchar(512)");
            Column(entity, x => x.StringProperty2, "str_prop_2", "text", "nvarchar(512)");
            Column(entity, x => x.StringProperty3, "str_prop_3", "text", "nvarchar(512)");
            Column(entity, x => x.IntegerProperty1, "int_prop_1", "integer", "int");
            Column(entity, x => x.IntegerProperty2, "int_prop_2", "integer", "int");
            Column(entity, x => x.LongProperty1, "long_prop_1", "bigint", "bigint");
            Column(entity, x => x.LongProperty2, "long_prop_2", "bigint", "bigint");
            Column(entity, x => x.DecimalProperty1, "dec_prop_1", "numeric", "numeric(13,4)");
            Column(entity, x => x.DecimalProperty2, "dec_prop_2", "numeric", "numeric(13,4)");
            Column(entity, x => x.BooleanProperty1, "bool_prop_1", "bool", "bit");
            Column(entity, x => x.BooleanProperty2, "bool_prop_2", "bool", "bit");
            Column(entity, x => x.TimeZoneId, "time_zone_id", "text", "nvarchar(80)");
            TriggerForeignKey(entity);
        });

        _modelBuilder.Entity<QuartzCronTrigger>(entity =>
        {
            Table(entity, "cron_triggers");
            TriggerKey(entity);
            Column(entity, x => x.CronExpression, "cron_expression", "text", "nvarchar(120)");
            Column(entity, x => x.TimeZoneId, "time_zone_id", "text", "nvarchar(80)");
            TriggerForeignKey(entity);
        });

        _modelBuilder.Entity<QuartzBlobTrigger>(entity =>
        {
            Table(entity, "blob_triggers");
            TriggerKey(entity);
            Column(entity, x => x.BlobData, "blob_data", "bytea", "varbinary(max)");
            TriggerForeignKey(entity);
        });

        _modelBuilder.Entity<QuartzCalendar>(entity =>
        {
            Table(entity, "calendars");
            entity.HasKey(x => new { x.SchedulerName, x.CalendarName });
            SchedulerName(entity, x => x.SchedulerName);
            Column(entity, x => x.CalendarName, "calendar_name", "text", "nvarchar(200)");
            Column(entity, x => x.Calendar, "calendar", "bytea", "varbinary(max)");
        });

        _modelBuilder.Entity<QuartzPausedTriggerGroup>(entity =>
        {
            Table(entity, "paused_trigger_grps");
            entity.HasKey(x => new { x.SchedulerName, x.TriggerGroup });
            SchedulerName(entity, x => x.SchedulerName);
            Column(entity, x => x.TriggerGroup, "trigger_group", "text", "nvarchar(150)");
        });

        _modelBuilder.Entity<QuartzFiredTrigger>(entity =>
        {
            Table(entity, "fired_triggers");
            entity.HasKey(x => new { x.SchedulerName, x.EntryId });
            SchedulerName(entity, x => x.SchedulerName);
            Column(entity, x => x.EntryId, "entry_id", "text", "nvarchar(140)");
            Column(entity, x => x.TriggerName, "trigger_name", "text", "nvarchar(150)");
            Column(entity, x => x.TriggerGroup, "trigger_group", "text", "nvarchar(150)");
            Column(entity, x => x.InstanceName, "instance_name", "text", "nvarchar(200)");
            Column(entity, x => x.FiredTime, "fired_time", "bigint", "bigint");
            Column(entity, x => x.ScheduledTime, "sched_time", "bigint", "bigint");
            Column(entity, x => x.Priority, "priority", "integer", "int");
            Column(entity, x => x.State, "state", "text", "nvarchar(16)");
            Column(entity, x => x.JobName, "job_name", "text", "nvarchar(150)");
            Column(entity, x => x.JobGroup, "job_group", "text", "nvarchar(150)");
            Column(entity, x => x.IsNonConcurrent, "is_nonconcurrent", "bool", "bit");
            Column(entity, x => x.RequestsRecovery, "requests_recovery", "bool", "bit");
            Index(entity, "idx_qrtz_ft_trig_name", x => x.TriggerName);
            Index(entity, "idx_qrtz_ft_trig_group", x => x.TriggerGroup);
            Index(entity, "idx_qrtz_ft_trig_nm_gp", x => new { x.SchedulerName, x.TriggerName, x.TriggerGroup });
            Index(entity, "idx_qrtz_ft_trig_inst_name", x => x.InstanceName);
            Index(entity, "idx_qrtz_ft_job_name", x => x.JobName);
            Index(entity, "idx_qrtz_ft_job_group", x => x.JobGroup);
            Index(entity, "idx_qrtz_ft_job_req_recovery", x => x.RequestsRecovery);
        });

        _modelBuilder.Entity<QuartzSchedulerState>(entity =>
        {
            Table(entity, "scheduler_state");
            entity.HasKey(x => new { x.SchedulerName, x.InstanceName });
            SchedulerName(entity, x => x.SchedulerName);
            Column(entity, x => x.InstanceName, "instance_name", "text", "nvarchar(200)");
            Column(entity, x => x.LastCheckInTime, "last_checkin_time", "bigint", "bigint");
            Column(entity, x => x.CheckInInterval, "checkin_interval", "bigint", "bigint");
        });

        _modelBuilder.Entity<QuartzLock>(entity =>
        {
            Table(entity, "locks");
            entity.HasKey(x => new { x.SchedulerName, x.LockName });
            SchedulerName(entity, x => x.SchedulerName);
            Column(entity, x => x.LockName, "lock_name", "text", "nvarchar(40)");
        });

        return this;
    }

    private string Name(string name) => _sqlServer ? name.ToUpperInvariant() : name;

    private void Table<T>(EntityTypeBuilder<T> entity, string name) where T : class
        => entity.ToTable(_prefix + Name(name), _schema);

    private void Column<T, TProperty>(EntityTypeBuilder<T> entity, Expression<Func<T, TProperty>> property,
        string name, string postgreSqlType, string sqlServerType) where T : class
        => entity.Property(property).HasColumnName(Name(name)).HasColumnType(_sqlServer ? sqlServerType : postgreSqlType);

    private void SchedulerName<T>(EntityTypeBuilder<T> entity, Expression<Func<T, string>> property) where T : class
        => Column(entity, property, "sched_name", "text", "nvarchar(120)");

    private void Index<T>(EntityTypeBuilder<T> entity, string name, Expression<Func<T, object?>> columns) where T : class
        => entity.HasIndex(columns).HasDatabaseName(Name(name));

    private void TriggerKey<T>(EntityTypeBuilder<T> entity) where T : class
    {
        entity.HasKey("SchedulerName", "TriggerName", "TriggerGroup");
        entity.Property<string>("SchedulerName").HasColumnName(Name("sched_name")).HasColumnType(_sqlServer ? "nvarchar(120)" : "text");
        entity.Property<string>("TriggerName").HasColumnName(Name("trigger_name")).HasColumnType(_sqlServer ? "nvarchar(150)" : "text");
        entity.Property<string>("TriggerGroup").HasColumnName(Name("trigger_group")).HasColumnType(_sqlServer ? "nvarchar(150)" : "text");
    }

    /// <summary>
    /// A trigger's detail row goes with its trigger.
    /// </summary>
    private static void TriggerForeignKey<T>(EntityTypeBuilder<T> entity) where T : class
        => entity.HasOne<QuartzTrigger>().WithMany()
            .HasForeignKey("SchedulerName", "TriggerName", "TriggerGroup")
            .OnDelete(DeleteBehavior.Cascade);
}
