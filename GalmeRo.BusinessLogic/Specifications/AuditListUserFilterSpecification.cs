/*
 * Keeps audit rows whose User text equals the given id exactly. Unlike the search term filter,
 * this is an equality test, not a LIKE substring match.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;
using System;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications
{
    public sealed class AuditListUserFilterSpecification
       : FilterSpecification<AuditCustomQueryResultItem>
    {
        private readonly string _id;

        public AuditListUserFilterSpecification(string id)
        {
            _id = id;
        }

        public override Expression<Func<AuditCustomQueryResultItem, bool>> ToExpression()
        {
            return item => item.User == _id;
        }
    }
}
