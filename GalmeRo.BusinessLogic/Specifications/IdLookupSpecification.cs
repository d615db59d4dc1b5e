using System;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications
{
    /// <summary>
    /// Matches the item whose Id property equals the given id; a null id matches all items. The Id
    /// property is found by name, so any entity with an Id can be looked up.
    /// </summary>
    public sealed class IdLookupSpecification<T> : FilterSpecification<T>
    {
        private readonly long? _id;

        public IdLookupSpecification(long? id)
        {
            _id = id;
        }

        public override Expression<Func<T, bool>> ToExpression()
        {
            var parameter = Expression.Parameter(typeof(T), "item");

            if (_id == null)
            {
                return Expression.Lambda<Func<T, bool>>(Expression.Constant(true), parameter);
            }

            var idProperty = Expression.Property(parameter, "Id");
            // The id is read from this instance, so the query gets it as a parameter, converted to
            // the type of the entity's Id (long or int).
            var idValue = Expression.Convert(
                Expression.Property(Expression.Field(Expression.Constant(this), nameof(_id)), nameof(Nullable<long>.Value)),
                idProperty.Type);

            return Expression.Lambda<Func<T, bool>>(Expression.Equal(idProperty, idValue), parameter);
        }
    }
}
