/*
 * Lists master data records (RPA parameters, work definitions, schedule definitions, schedulers,
 * work queues, data queues and mail accounts) by handing each request to one generic call on the
 * external data access service. Every method takes a predicate written against a contract model,
 * names the matching entity type, and supplies AutoMapper as the converter from each entity to
 * that model. Apart from the two injected dependencies there is no shared state, so the methods do
 * not depend on one another or on call order.
 */
using AutoMapper;
using System.Linq.Expressions;
using GalmeRo.Workflows.Contracts.Services;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Workflows.Contracts.Models.DataAccess;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Workflows.Services.DataAccess
{
    internal class MasterDataAccessService : IMasterDataAccessService
    {
        private readonly IExternalDataAccessService _dataService;
        private readonly IMapper _mapper;

        public MasterDataAccessService(IExternalDataAccessService dataService, IMapper mapper)
        {
            _dataService = dataService;
            _mapper = mapper;
        }

        public async Task<List<RpaParameterModel>> ListRpaParametersAsync(Expression<Func<RpaParameterModel, bool>> predicate, CancellationToken cancellationToken)
        {
            // The data service parses the predicate against the entity, so each member the
            // predicate uses must exist on the entity under the same name; the matching rows are
            // then mapped to contract models with the AutoMapper profile.
            return await _dataService.ListEntriesAsync<RpaParameter, RpaParameterModel>(predicate, _mapper.Map<RpaParameterModel>, cancellationToken);
        }

        public async Task<List<WorkDefinitionModel>> ListWorkDefinitionsAsync(Expression<Func<WorkDefinitionModel, bool>> predicate, CancellationToken cancellationToken)
        {
            // Passing the mapper's Map method as the converter means the AutoMapper configuration
            // needs a map from each entity type to its model, here WorkDefinition to
            // WorkDefinitionModel, or the conversion of the results fails.
            return await _dataService.ListEntriesAsync<WorkDefinition, WorkDefinitionModel>(predicate, _mapper.Map<WorkDefinitionModel>, cancellationToken);
        }

        public async Task<List<ScheduleDefinitionModel>> ListScheduleDefinitionsAsync(Expression<Func<ScheduleDefinitionModel, bool>> predicate, CancellationToken cancellationToken)
        {
            return await _dataService.ListEntriesAsync<ScheduleDefinition, ScheduleDefinitionModel>(predicate, _mapper.Map<ScheduleDefinitionModel>, cancellationToken);
        }

        public async Task<List<SchedulerModel>> ListSchedulersAsync(Expression<Func<SchedulerModel, bool>> predicate, CancellationToken cancellationToken)
        {
            return await _dataService.ListEntriesAsync<Scheduler, SchedulerModel>(predicate, _mapper.Map<SchedulerModel>, cancellationToken);
        }

        public async Task<List<WorkQueueModel>> ListWorkQueuesAsync(Expression<Func<WorkQueueModel, bool>> predicate, CancellationToken cancellationToken)
        {
            return await _dataService.ListEntriesAsync<WorkQueue, WorkQueueModel>(predicate, _mapper.Map<WorkQueueModel>, cancellationToken);
        }

        public async Task<List<DataQueueModel>> ListDataQueuesAsync(Expression<Func<DataQueueModel, bool>> predicate, CancellationToken cancellationToken)
        {
            return await _dataService.ListEntriesAsync<DataQueue, DataQueueModel>(predicate, _mapper.Map<DataQueueModel>, cancellationToken);
        }

        public async Task<List<MailAccountModel>> ListMailAccountsAsync(Expression<Func<MailAccountModel, bool>> predicate, CancellationToken cancellationToken)
        {
            // Mail accounts read the MailAccountSettings entity rather than an entity named after
            // the model, so the predicate's members must match MailAccountSettings and the mapping
            // profile must map that type to MailAccountModel.
            return await _dataService.ListEntriesAsync<MailAccountSettings, MailAccountModel>(predicate, _mapper.Map<MailAccountModel>, cancellationToken);
        }
    }
}
