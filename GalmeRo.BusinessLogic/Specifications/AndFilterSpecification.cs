/*
 * Joins two filter conditions over the same item type into one lambda whose body is left AndAlso
 * right. Both sides are rebuilt on each ToExpression call, and a chain of And calls nests these
 * joins, giving one lambda with a single parameter.
 */
using System;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications
{
    /// <summary>
    /// Both conditions joined with AndAlso in one lambda. The right body is rebound to the left
    /// parameter instead of being invoked, so query providers can translate the result.
    /// </summary>
    internal sealed class AndFilterSpecification<T> : FilterSpecification<T>
    {
        private readonly FilterSpecification<T> _left;
        private readonly FilterSpecification<T> _right;

        public AndFilterSpecification(FilterSpecification<T> left, FilterSpecification<T> right)
        {
            _left = left;
            _right = right;
        }

        public override Expression<Func<T, bool>> ToExpression()
        {
            var leftExpression = _left.ToExpression();
            var rightExpression = _right.ToExpression();
            // Example: left a => a.X == 1 and right b => b.Y == 2 give a => a.X == 1 && a.Y == 2.
            var parameter = leftExpression.Parameters[0];
            var rightBody = new ParameterReplacer(rightExpression.Parameters[0], parameter).Visit(rightExpression.Body);

            return Expression.Lambda<Func<T, bool>>(Expression.AndAlso(leftExpression.Body, rightBody), parameter);
        }

        private sealed class ParameterReplacer : ExpressionVisitor
        {
            private readonly ParameterExpression _from;
            private readonly ParameterExpression _to;

            public ParameterReplacer(ParameterExpression from, ParameterExpression to)
            {
                _from = from;
                _to = to;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                // Only the right lambda's own parameter instance is swapped, found by reference;
                // other parameters, such as those of nested lambdas, stay as they are.
                return node == _from ? _to : base.VisitParameter(node);
            }
        }
    }
}
