/*
 * Declares one generic listing call that takes a predicate and a mapper from entity to model, with
 * cancellation.
 */
using GalmeRo.Common.Models.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IExternalDataAccessService
    {
        /// <summary>
        /// The filter expression is typed on TModel, not TEntity, so it is written against the
        /// mapped shape.
        /// </summary>
        Task<List<TModel>> ListEntriesAsync<TEntity, TModel>(Expression<Func<TModel, bool>> expression,
            Func<TEntity, TModel> mapper, CancellationToken cancellationToken)
            where TEntity : class, IEntity
            where TModel : class;
    }
}
