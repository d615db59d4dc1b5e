using AutoMapper;
using System.Linq.Expressions;
using GalmeRo.Workflows.Contracts.Services;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Workflows.Contracts.Models.DataAccess;
using DataAccessModel = GalmeRo.BusinessLogic.Abstractions.Models.DataAccess;

namespace GalmeRo.Workflows.Services.DataAccess
{
    /// <summary>
    /// Bridges the workflow contract models to the data-access layer. Each method turns a predicate
    /// written against a contract model into one against the matching data-access model, then
    /// queries with it.
    /// </summary>
    internal class MasterDataAccessService : IMasterDataAccessService
    {
        private readonly IExternalDataAccessService _dataService;
        private readonly IMapper _mapper;

        public MasterDataAccessService(IExternalDataAccessService dataService, IMapper mapper)
        {
            _dataService = dataService;
            _mapper = mapper;
        }

        /// <summary>
        /// Every list method here follows the same two steps: the predicate is translated first,
        /// and only then is the query run.
        /// </summary>
        public async Task<List<RpaParameterModel>> ListRpaParametersAsync(Expression<Func<RpaParameterModel, bool>> predicate, CancellationToken cancellationToken)
        {
            // The expression is translated by AutoMapper, not compiled and run here. Each member
            // the predicate uses needs a mapping between the contract model and the data-access
            // model; a member with no mapping makes the translation fail before any query runs.
            Expression<Func<DataAccessModel.RpaParameterModel, bool>> newPredicate = _mapper.Map<Expression<Func<DataAccessModel.RpaParameterModel, bool>>>(predicate);

            // The data service already returns contract models, so the result is passed through as
            // it is, with no mapping back.
            List<RpaParameterModel> result = await _dataService.ListRpaParametersAsync(newPredicate, cancellationToken);

            return result;
        }

        public async Task<List<WorkDefinitionModel>> ListWorkDefinitionsAsync(Expression<Func<WorkDefinitionModel, bool>> predicate, CancellationToken cancellationToken)
        {
            Expression<Func<DataAccessModel.WorkDefinitionModel, bool>> newPredicate = _mapper.Map<Expression<Func<DataAccessModel.WorkDefinitionModel, bool>>>(predicate);

            List<WorkDefinitionModel> result = await _dataService.ListWorkDefinitionsAsync(newPredicate, cancellationToken);

            return result;
        }

        public async Task<List<ScheduleDefinitionModel>> ListScheduleDefinitionsAsync(Expression<Func<ScheduleDefinitionModel, bool>> predicate, CancellationToken cancellationToken)
        {
            Expression<Func<DataAccessModel.ScheduleDefinitionModel, bool>> newPredicate = _mapper.Map<Expression<Func<DataAccessModel.ScheduleDefinitionModel, bool>>>(predicate);

            List<ScheduleDefinitionModel> result = await _dataService.ListScheduleDefinitionsAsync(newPredicate, cancellationToken);

            return result;
        }

        public async Task<List<SchedulerModel>> ListSchedulersAsync(Expression<Func<SchedulerModel, bool>> predicate, CancellationToken cancellationToken)
        {
            Expression<Func<DataAccessModel.SchedulerModel, bool>> newPredicate = _mapper.Map<Expression<Func<DataAccessModel.SchedulerModel, bool>>>(predicate);

            List<SchedulerModel> result = await _dataService.ListSchedulersAsync(newPredicate, cancellationToken);

            return result;
        }

        public async Task<List<WorkQueueModel>> ListWorkQueuesAsync(Expression<Func<WorkQueueModel, bool>> predicate, CancellationToken cancellationToken)
        {
            Expression<Func<DataAccessModel.WorkQueueModel, bool>> newPredicate = _mapper.Map<Expression<Func<DataAccessModel.WorkQueueModel, bool>>>(predicate);

            List<WorkQueueModel> result = await _dataService.ListWorkQueuesAsync(newPredicate, cancellationToken);

            return result;
        }

        public async Task<List<DataQueueModel>> ListDataQueuesAsync(Expression<Func<DataQueueModel, bool>> predicate, CancellationToken cancellationToken)
        {
            Expression<Func<DataAccessModel.DataQueueModel, bool>> newPredicate = _mapper.Map<Expression<Func<DataAccessModel.DataQueueModel, bool>>>(predicate);

            List<DataQueueModel> result = await _dataService.ListDataQueuesAsync(newPredicate, cancellationToken);

            return result;
        }

        public async Task<List<MailAccountModel>> ListMailAccountsAsync(Expression<Func<MailAccountModel, bool>> predicate, CancellationToken cancellationToken)
        {
            Expression<Func<DataAccessModel.MailAccountModel, bool>> newPredicate = _mapper.Map<Expression<Func<DataAccessModel.MailAccountModel, bool>>>(predicate);

            List<MailAccountModel> result = await _dataService.ListMailAccountsAsync(newPredicate, cancellationToken);

            return result;
        }
    }
}
