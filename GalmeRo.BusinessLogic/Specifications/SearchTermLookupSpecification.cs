using System;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;

namespace GalmeRo.BusinessLogic.Specifications
{
    /// <summary>
    /// Matches items whose Name property contains the term, through LIKE '%term%' as the data
    /// queue lookup does; a null or empty term matches all items. Wildcards in the term are not
    /// escaped.
    /// </summary>
    public sealed class SearchTermLookupSpecification<T> : FilterSpecification<T>
    {
        private readonly string? _searchPattern;

        public SearchTermLookupSpecification(string? searchTerm)
        {
            _searchPattern = string.IsNullOrEmpty(searchTerm) ? null : "%" + searchTerm + "%";
        }

        public override Expression<Func<T, bool>> ToExpression()
        {
            var parameter = Expression.Parameter(typeof(T), "item");

            if (_searchPattern == null)
            {
                return Expression.Lambda<Func<T, bool>>(Expression.Constant(true), parameter);
            }

            var likeMethod = typeof(DbFunctionsExtensions).GetMethod(
                nameof(DbFunctionsExtensions.Like),
                new[] { typeof(DbFunctions), typeof(string), typeof(string) })!;

            var like = Expression.Call(
                likeMethod,
                Expression.Constant(EF.Functions),
                Expression.Property(parameter, "Name"),
                Expression.Field(Expression.Constant(this), nameof(_searchPattern)));

            return Expression.Lambda<Func<T, bool>>(like, parameter);
        }
    }
}
