using Microsoft.FeatureManagement;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

/// <summary>
/// Adds no query of its own and relies entirely on the base class.
/// </summary>
internal class ProjectCustomDataQuery : CustomDataQueryBase<ProjectCustomQueryResultItem>
{
    public ProjectCustomDataQuery(IFeatureManager featureManager)
        : base(featureManager)
    {
    }

    /// <summary>
    /// Lists the projects that are not deleted with their active version, access group and author:
    /// the user who created the project (left join, so a project whose author has no user row
    /// still appears).
    /// </summary>
    protected override IQueryable<ProjectCustomQueryResultItem> QueryInternal() => _dbContext.Set<RpaProject>()
        .Where(project => !project.IsDeleted)
        .GroupJoin(_dbContext.Set<AspUserViewModel>(),
            project => project.CreatedBy,
            user => user.UserId,
            (project, users) => new { project, users })
        .SelectMany(joined => joined.users.DefaultIfEmpty(), (joined, author) => new ProjectCustomQueryResultItem
        {
            Id = joined.project.Id,
            Name = joined.project.Name,
            Description = joined.project.Description,
            ActiveVersionId = joined.project.ActiveVersionId,
            ActiveVersionNum = joined.project.ActiveVersion.Version,
            ActiveVersionCreatedAt = joined.project.ActiveVersion.CreatedOn,
            AuthorId = joined.project.CreatedBy,
            AuthorName = author.UserName,
            AccessGroupId = joined.project.AccessGroupId,
            AccessGroupName = joined.project.AccessGroup.Name,
            IsPrivate = joined.project.IsPrivate,
            CreatedOn = joined.project.CreatedOn,
            ModifiedOn = joined.project.ModifiedOn
        });
}
