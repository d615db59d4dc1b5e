/*
 * Resolves a parameter for workflows, choosing the credential path or the plain value path from
 * the stored type instead of letting the caller choose.
 */
using GalmeRo.BusinessLogic.Abstractions.Services.Bll;
using GalmeRo.Common.Common;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.Exceptions;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Services;

public class RpaParameterWorkflowService : IRpaParameterWorkflowService
{
    private readonly IRpaParameterBaseService _baseService;
    private readonly IMasterDatabaseFactory _databaseFactory;

    public RpaParameterWorkflowService(
        IRpaParameterBaseService baseService,
        IMasterDatabaseFactory databaseFactory)
    {
        _baseService = baseService;
        _databaseFactory = databaseFactory;
    }

    public async Task<string?> GetValueById(long parameterId, long? agentId)
    {
        // The row is loaded as the system master user. A missing row raises ItemNotFoundException
        // before any base service call.
        var param = await _databaseFactory
            .GetByIdAsync<RpaParameter>(parameterId, customUser: SystemMasterUser.Create());
        
        if (param is null)
        {
            throw new ItemNotFoundException("Data not found");
        }
        
        // Both credential types go to GetCredential, and every other DataType falls through to
        // GetValue. agentId is passed unchanged on either path.
        switch (param.Type)
        {
            case DataType.StandardCredential:
            case DataType.AuthCredential:
                return await _baseService.GetCredential(param, agentId);
            default:
                return await _baseService.GetValue(param, agentId);
        }
    }
}
