/*
 * Keeps dependency versions that list the given author. DependencyVersionsAuthors must hold at
 * least one entry with a matching DependencyAuthorId, so a version with no authors never passes.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Specifications.Dependencies;

public sealed class DependencyVersionsListAuthorFilterSpecification : FilterSpecification<DependencyVersion>
{
    private readonly int _authorId;

    public DependencyVersionsListAuthorFilterSpecification(int authorId)
    {
        _authorId = authorId;
    }

    public override Expression<Func<DependencyVersion, bool>> ToExpression()
    {
        return item => item.DependencyVersionsAuthors.Any(x => x.DependencyAuthorId == _authorId);
    }
}
