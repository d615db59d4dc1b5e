/*
 * Base types for Quartz jobs: a non-generic class that holds the job key, and an abstract generic
 * job that adds a logger and a date-time provider for its subclasses to share.
 */
using Master.Common;
using Microsoft.Extensions.Logging;
using Quartz;

namespace GalmeRo.BusinessLogic.Abstractions.QuartzAbstractions;

public class MasterJob
{
    private readonly JobKey _key;
    public JobKey Key => _key;

    public MasterJob(JobKey key)
    {
        _key = key;
    }
}

public abstract class MasterJob<T> : MasterJob, IJob
{
    protected internal readonly ILogger _logger;
    protected internal readonly IDateTimeProvider _dateTimeProvider;

    protected MasterJob(
        JobKey key,
        ILogger<MasterJob<T>> logger,
        IDateTimeProvider dateTimeProvider) : base(key)
    {
        _logger = logger;
        _dateTimeProvider = dateTimeProvider;
    }


    /// <summary>
    /// Overrides can call this base to check the key and log the job's group and name at debug
    /// level. It throws ArgumentException when the constructor was given a null key.
    /// </summary>
    public virtual Task Execute(IJobExecutionContext context)
    {
        if(Key == null){
            _logger.LogError("QUARTZ JobKey was not set");
            throw new ArgumentException("MasterJob Key was not set");
        }
        _logger.LogDebug("QUARTZ Start job GROUP {@AccessGroup}\tNAME {@Name}",Key.Group,Key.Name);
        return Task.CompletedTask;
    }
}
