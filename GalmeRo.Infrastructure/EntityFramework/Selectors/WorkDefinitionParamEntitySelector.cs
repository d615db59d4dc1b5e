/*
 * Retrieves WorkDefinitionParameter rows with their parent WorkDefinition and that definition's
 * Project, both eager-loaded by the default Include. GetById sends the caller's query through
 * GetFullEntityGraph before filtering by Id.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class WorkDefinitionParamEntitySelector : IEntitySelector<WorkDefinitionParameter>
{
    /// <summary>
    /// Replacing this callback changes what every GetById call loads. Setting it to null leaves
    /// WorkDefinition and Project unloaded.
    /// </summary>
    public Func<IQueryable<WorkDefinitionParameter>, IIncludableQueryable<WorkDefinitionParameter, object>>? Include { get; set; } =
        source => source.Include(x => x.WorkDefinition)
            .ThenInclude(x => x.Project);

    public IQueryable<WorkDefinitionParameter> GetFullEntityGraph(IQueryable<WorkDefinitionParameter> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<WorkDefinitionParameter?> GetById(long id, IQueryable<WorkDefinitionParameter> query, CancellationToken cancellationToken = default)
    {
        // Null when no parameter has the given Id.
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
