/*
 * Projects each dependency into a view model with its current version, distinct authors across all
 * versions, tags and timestamps. The base class applies the per-user security filter when Query is
 * called.
 */
using System.Linq;
using Microsoft.FeatureManagement;
using GalmeRo.Common.ViewModels;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal sealed class DependencyCustomDataQuery : CustomDataQueryBase<DependencyElementViewModel>
{
    public DependencyCustomDataQuery(IFeatureManager featureManager) : base(featureManager)
    { }
    /// <summary>
    /// LastVersion is taken from the one version whose Id equals CurrentVersionId. Authors are
    /// gathered from every version and grouped by author id, so each author appears once. For
    /// example, author 7 credited on versions 1 and 2 yields a single 7. AuthorsNames takes the
    /// name from the first link in each group. Tags produce one id and one name per tag link.
    /// </summary>
    protected override IQueryable<DependencyElementViewModel> QueryInternal() => _dbContext.Set<Common.Models.Entities.Dependency>()
        .Select(dependency =>
        new DependencyElementViewModel
        {
            Id = dependency.Id,
            Name = dependency.Name,
            Description = dependency.Description,
            FileType = dependency.FileType,
            LastVersion = dependency.Versions.Single(version => version.Id == dependency.CurrentVersionId).Version,
            
            AuthorsId = dependency
                .Versions
                .SelectMany(version => version.DependencyVersionsAuthors)
                .GroupBy(author => author.DependencyAuthorId)
                .Select(author => author.Key),

            AuthorsNames = dependency
                .Versions
                .SelectMany(version => version.DependencyVersionsAuthors)
                .GroupBy(author => author.DependencyAuthorId)
                .Select(author => author.First().DependencyAuthor.Name),

            TagsId = dependency
                .DependenciesTags
                .Select(tag => tag.DependencyTagId),
            TagsNames = dependency
                .DependenciesTags
                .Select(tag => tag.DependencyTag.Name),

            CreatedOn = dependency.CreatedOn,
            ModifiedOn = dependency.ModifiedOn
        });
}
