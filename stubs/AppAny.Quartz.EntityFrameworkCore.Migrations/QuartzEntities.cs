// Stand-in for the AppAny.Quartz.EntityFrameworkCore.Migrations package (not served by any registry
// here): the rows of Quartz's ADO job-store tables, mapped by QuartzModelBuilder.

namespace AppAny.Quartz.EntityFrameworkCore.Migrations;

public class QuartzJobDetail
{
    public string SchedulerName { get; set; } = null!;
    public string JobName { get; set; } = null!;
    public string JobGroup { get; set; } = null!;
    public string? Description { get; set; }
    public string JobClassName { get; set; } = null!;
    public bool IsDurable { get; set; }
    public bool IsNonConcurrent { get; set; }
    public bool IsUpdateData { get; set; }
    public bool RequestsRecovery { get; set; }
    public byte[]? JobData { get; set; }
}

public class QuartzTrigger
{
    public string SchedulerName { get; set; } = null!;
    public string TriggerName { get; set; } = null!;
    public string TriggerGroup { get; set; } = null!;
    public string JobName { get; set; } = null!;
    public string JobGroup { get; set; } = null!;
    public string? Description { get; set; }
    public long? NextFireTime { get; set; }
    public long? PreviousFireTime { get; set; }
    public int? Priority { get; set; }
    public string TriggerState { get; set; } = null!;
    public string TriggerType { get; set; } = null!;
    public long StartTime { get; set; }
    public long? EndTime { get; set; }
    public string? CalendarName { get; set; }
    public short? MisfireInstruction { get; set; }
    public byte[]? JobData { get; set; }
}

public class QuartzSimpleTrigger
{
    public string SchedulerName { get; set; } = null!;
    public string TriggerName { get; set; } = null!;
    public string TriggerGroup { get; set; } = null!;
    public long RepeatCount { get; set; }
    public long RepeatInterval { get; set; }
    public long TimesTriggered { get; set; }
}

public class QuartzSimplePropertyTrigger
{
    public string SchedulerName { get; set; } = null!;
    public string TriggerName { get; set; } = null!;
    public string TriggerGroup { get; set; } = null!;
    public string? StringProperty1 { get; set; }
    public string? StringProperty2 { get; set; }
    public string? StringProperty3 { get; set; }
    public int? IntegerProperty1 { get; set; }
    public int? IntegerProperty2 { get; set; }
    public long? LongProperty1 { get; set; }
    public long? LongProperty2 { get; set; }
    public decimal? DecimalProperty1 { get; set; }
    public decimal? DecimalProperty2 { get; set; }
    public bool? BooleanProperty1 { get; set; }
    public bool? BooleanProperty2 { get; set; }
    public string? TimeZoneId { get; set; }
}

public class QuartzCronTrigger
{
    public string SchedulerName { get; set; } = null!;
    public string TriggerName { get; set; } = null!;
    public string TriggerGroup { get; set; } = null!;
    public string CronExpression { get; set; } = null!;
    public string? TimeZoneId { get; set; }
}

public class QuartzBlobTrigger
{
    public string SchedulerName { get; set; } = null!;
    public string TriggerName { get; set; } = null!;
    public string TriggerGroup { get; set; } = null!;
    public byte[]? BlobData { get; set; }
}

public class QuartzCalendar
{
    public string SchedulerName { get; set; } = null!;
    public string CalendarName { get; set; } = null!;
    public byte[] Calendar { get; set; } = null!;
}

public class QuartzPausedTriggerGroup
{
    public string SchedulerName { get; set; } = null!;
    public string TriggerGroup { get; set; } = null!;
}

public class QuartzFiredTrigger
{
    public string SchedulerName { get; set; } = null!;
    public string EntryId { get; set; } = null!;
    public string TriggerName { get; set; } = null!;
    public string TriggerGroup { get; set; } = null!;
    public string InstanceName { get; set; } = null!;
    public long FiredTime { get; set; }
    public long ScheduledTime { get; set; }
    public int Priority { get; set; }
    public string State { get; set; } = null!;
    public string? JobName { get; set; }
    public string? JobGroup { get; set; }
    public bool IsNonConcurrent { get; set; }
    public bool? RequestsRecovery { get; set; }
}

public class QuartzSchedulerState
{
    public string SchedulerName { get; set; } = null!;
    public string InstanceName { get; set; } = null!;
    public long LastCheckInTime { get; set; }
    public long CheckInInterval { get; set; }
}

public class QuartzLock
{
    public string SchedulerName { get; set; } = null!;
    public string LockName { get; set; } = null!;
}
