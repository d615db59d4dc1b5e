/*
 * Lists project templates for a custom query, each with its active version's number and creation
 * time, its access group and the name of the user who created that active version. The author name
 * comes from a left join of the template's ActiveVersion.CreatedBy against UserId in the user
 * view. The rows are built on the database side as ProjectTemplateCustomQueryResultItem.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.FeatureManagement;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using System.Linq.Expressions;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal class ProjectTemplateCustomDataQuery : CustomDataQueryBase<ProjectTemplateCustomQueryResultItem>
{
    public ProjectTemplateCustomDataQuery(IFeatureManager featureManager)
        : base(featureManager)
    {
    }

    protected override IQueryable<ProjectTemplateCustomQueryResultItem> QueryInternal()
    {
        IQueryable<RpaProjectTemplate> project = _dbContext
            .Set<RpaProjectTemplate>()
            .Include(a => a.ActiveVersion)
            .Include(a => a.AccessGroup);

        DbSet<AspUserViewModel> userView = _dbContext.Set<AspUserViewModel>();

        // GroupJoin followed by SelectMany over DefaultIfEmpty is a left join. A template whose
        // author id matches no user-view row still yields one row, with AuthorName null. An author
        // id that matches two user-view rows yields the template twice.
        return project
            .GroupJoin(userView,
                projectEntityKey => projectEntityKey.ActiveVersion.CreatedBy,
                aspUserEntityKey => aspUserEntityKey.UserId,
                (project, user) => new { project, user })
            .SelectMany(_ => _.user.DefaultIfEmpty(), (_, projectAuthor) => new ProjectTemplateCustomQueryResultItem 
            {
                Id = _.project.Id,
                Name = _.project.Name,
                Description = _.project.Description,
                ActiveVersionId = _.project.ActiveVersionId,
                ActiveVersionCreatedAt = _.project.ActiveVersion.CreatedOn,
                ActiveVersionNum = _.project.ActiveVersion.Version,
                ProjectTemplateType = _.project.TemplateType,

                AuthorId = _.project.ActiveVersion.CreatedBy,
                AuthorName = projectAuthor.UserName,

                AccessGroupId = _.project.AccessGroupId,
                AccessGroupName = _.project.AccessGroup.Name,

                CreatedOn = _.project.CreatedOn,
                ModifiedOn = _.project.ModifiedOn,
            });
    }
}
