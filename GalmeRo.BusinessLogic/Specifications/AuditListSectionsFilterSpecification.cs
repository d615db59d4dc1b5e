/*
 * Keeps audit rows whose Section text equals the name that ToString gives the chosen Sections
 * value. A value with no named member would produce its number instead, which no section name
 * equals.
 */
using GalmeRo.Common.Enums;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;
using System;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications
{
    public sealed class AuditListSectionsFilterSpecification
         : FilterSpecification<AuditCustomQueryResultItem>
    {
        private readonly Sections _sections;

        public AuditListSectionsFilterSpecification(Sections sections)
        {
            _sections = sections;
        }

        public override Expression<Func<AuditCustomQueryResultItem, bool>> ToExpression()
        {
            return item => item.Section == _sections.ToString();
        }
    }
}
