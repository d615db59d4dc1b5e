/*
 * Loads the parameters of one work definition and maps each entity to a WorkItemParameter for a
 * list view.
 */
using AutoMapper;

using Microsoft.EntityFrameworkCore;

using GalmeRo.BusinessLogic.Abstractions.Models.WorkParameters;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Services.Presentation;
public class WorkParameterListService : IWorkParameterListService
{
	private readonly IMasterDatabaseFactory _databaseFactory;
	private readonly IMapper _mapper;

	public WorkParameterListService(
		IMasterDatabaseFactory databaseFactory,
		IMapper mapper)
	{
		_databaseFactory = databaseFactory;
		_mapper = mapper;
	}

	/// <summary>
	/// An id that matches no definition gives an empty list with a count of 0.
	/// </summary>
	public async Task<ListItemsResult<WorkItemParameter>> ListByIdAsync(long workDefinitionId)
	{
		// The query selects the definition by id and flattens its parameter collection, and the
		// include definition asks for that collection to be loaded. The mapping runs in memory on
		// the materialized entities.
		var workDefinitionParams = (await _databaseFactory.QueryAsync<WorkDefinition, WorkDefinitionParameter>(
			   async query =>
			   await query.Where(wd => wd.Id == workDefinitionId)
					.SelectMany(x => x.WorkDefinitionParams)
					.ToListAsync(),
			   QueryInclude<WorkDefinition>.Define(x => x.Include(i => i.WorkDefinitionParams))))
			.Select(tp => _mapper.Map<WorkItemParameter>(tp))
			.ToList();

		// The total equals the number of items, because no paging is applied.
		return new ListItemsResult<WorkItemParameter>(workDefinitionParams, workDefinitionParams.Count);
	}
}
