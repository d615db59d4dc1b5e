using System;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications
{
    /// <summary>
    /// One filter condition over T. List services join conditions with And and pass the result of
    /// ToExpression to Where, so the condition runs in the database.
    /// </summary>
    public abstract class FilterSpecification<T>
    {
        public abstract Expression<Func<T, bool>> ToExpression();

        /// <summary>
        /// Returns a specification that matches only where both this one and the given one match.
        /// </summary>
        public FilterSpecification<T> And(FilterSpecification<T> specification)
        {
            return new AndFilterSpecification<T>(this, specification);
        }
    }
}
