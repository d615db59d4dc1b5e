/*
 * Declares two parameterless async migration operations, MigrateAll_30_31Async and
 * MigrateAll_31_32Async.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface IWorkflowMigrator
{
    Task                MigrateAll_30_31Async();
    Task                MigrateAll_31_32Async();
}
