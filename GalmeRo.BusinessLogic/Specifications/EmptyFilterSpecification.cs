using System;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications
{
    /// <summary>
    /// Matches every item; the starting point that list filters add their conditions to.
    /// </summary>
    public sealed class EmptyFilterSpecification<T> : FilterSpecification<T>
    {
        public override Expression<Func<T, bool>> ToExpression()
        {
            return item => true;
        }
    }
}
