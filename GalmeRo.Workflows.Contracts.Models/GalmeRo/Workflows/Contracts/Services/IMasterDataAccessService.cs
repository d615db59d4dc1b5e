using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

using GalmeRo.Workflows.Contracts.Models.DataAccess;
using GalmeRo.Workflows.Contracts.Models.Enums;

namespace GalmeRo.Workflows.Contracts.Services;
/// <summary>
/// Data access used by activities through MasterDataService. Each method takes an expression
/// predicate, so the filter can be translated into the database query instead of run in memory, and
/// a cancellation token that callers should pass on from HandleAsync. Each returns a list of the
/// matching records.
/// </summary>
public interface IMasterDataAccessService
{
    /// <summary>
    /// Получение списка статических параметров ПП
    /// </summary>
    /// <param name="predicate">Выражение для отбора в запросе</param>
    /// <param name="cancellationToken">Токен отмены</param>
    Task<List<RpaParameterModel>> ListRpaParametersAsync(Expression<Func<RpaParameterModel, bool>> predicate, CancellationToken cancellationToken);

    /// <summary>
    /// Получение списка активных статусов работ
    /// </summary>
    /// <param name="predicate">Выражение для отбора в запросе</param>
    /// <param name="cancellationToken">Токен отмены</param>
    Task<List<WorkDefinitionModel>> ListWorkDefinitionsAsync(Expression<Func<WorkDefinitionModel, bool>> predicate, CancellationToken cancellationToken);

    /// <summary>
    /// Получение расписаний
    /// </summary>
    /// <param name="predicate">Выражение для отбора в запросе</param>
    /// <param name="cancellationToken">Токен отмены</param>
    Task<List<ScheduleDefinitionModel>> ListScheduleDefinitionsAsync(Expression<Func<ScheduleDefinitionModel, bool>> predicate, CancellationToken cancellationToken);
    /// <summary>
    /// Получение списка планировщиков
    /// </summary>
    /// <param name="predicate">Выражение для отбора в запросе</param>
    /// <param name="cancellationToken">Токен отмены</param>
    Task<List<SchedulerModel>> ListSchedulersAsync(Expression<Func<SchedulerModel, bool>> predicate, CancellationToken cancellationToken);
    /// <summary>
    /// Получение рабочих очередей
    /// </summary>
    /// <param name="predicate">Выражение для отбора в запросе</param>
    /// <param name="cancellationToken">Токен отмены</param>
    Task<List<WorkQueueModel>> ListWorkQueuesAsync(Expression<Func<WorkQueueModel, bool>> predicate, CancellationToken cancellationToken);

    /// <summary>
    /// Получение очередей данных
    /// </summary>
    /// <param name="predicate">Выражение для отбора в запросе</param>
    /// <param name="cancellationToken">Токен отмены</param>
    Task<List<DataQueueModel>> ListDataQueuesAsync(Expression<Func<DataQueueModel, bool>> predicate, CancellationToken cancellationToken);

    /// <summary>
    /// Получение списка почтовых учетных записей
    /// </summary>
    /// <param name="predicate">Выражение для отбора в запросе</param>
    /// <param name="cancellationToken">Токен отмены</param>
    Task<List<MailAccountModel>> ListMailAccountsAsync(Expression<Func<MailAccountModel, bool>> predicate, CancellationToken cancellationToken);
}
