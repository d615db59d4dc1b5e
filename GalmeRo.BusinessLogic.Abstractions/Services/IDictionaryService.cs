/*
 * Declares ensure-exists operations for DictionaryEntity subtypes, by a single string value, by an
 * entity instance, or for many values at once, returning a list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IDictionaryService
    {
        Task<T> EnsureItemExistAsync<T>(string value)
            where T : DictionaryEntity;

        Task<T> EnsureItemExistAsync<T>(T entity)
            where T : DictionaryEntity;

        Task<List<T>> EnsureItemsExistAsync<T>(IEnumerable<string> values)
            where T : DictionaryEntity;
    }
}
