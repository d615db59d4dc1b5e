/*
 * Finds or creates name-keyed dictionary rows of any DictionaryEntity type. Each method trims its
 * input, looks the names up inside a callback run by the factory's RunInTransactionAsync, inserts
 * only the names not found, and commits only when something was inserted. The single-value
 * overloads return the found or new entity, or null for blank input, while the list overload
 * returns the stored rows that match the requested names case-insensitively.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Services;

public class DictionaryService : IDictionaryService
{
    private readonly IMasterDatabaseFactory _databaseFactory;

    public DictionaryService(IMasterDatabaseFactory databaseFactory)
    {
        _databaseFactory = databaseFactory;
    }

    /// <summary>
    /// Null, empty or whitespace-only input returns null before any database work. For example, "
    /// Red " is searched for and, if absent, inserted as "Red".
    /// </summary>
    public async Task<T> EnsureItemExistAsync<T>(string value) where T : DictionaryEntity
    {
        var valueToAdd = string.IsNullOrEmpty(value) ? string.Empty : value.Trim();

        if (string.IsNullOrEmpty(valueToAdd))
        {
            return null;
        }

        return await _databaseFactory.RunInTransactionAsync(async database =>
        {
            var items = await database.FindAsync<T>(items => items.Name == valueToAdd);

            if (items is not null)
            {
                return items;
            }

            // T needs a public constructor that takes the name string, or Activator.CreateInstance
            // throws MissingMethodException.
            items = Activator.CreateInstance(typeof(T), valueToAdd) as T;

            database.Insert(items);

            await database.CommitAsync();

            return items;
        });
    }

    /// <summary>
    /// Runs the same lookup as the string overload, but a missing row is inserted from the caller's
    /// entity rather than from a new instance built from the name.
    /// </summary>
    public async Task<T> EnsureItemExistAsync<T>(T entity) where T : DictionaryEntity
    {
        if (entity is null)
        {
            return null;
        }

        var valueToAdd = string.IsNullOrEmpty(entity.Name) ? string.Empty : entity.Name.Trim();

        if (string.IsNullOrEmpty(valueToAdd))
        {
            return null;
        }

        return await _databaseFactory.RunInTransactionAsync(async database =>
        {
            var items = await database.FindAsync<T>(items => items.Name == valueToAdd);

            if (items is not null)
            {
                return items;
            }

            // The entity that gets inserted is the caller's own instance, with its Name set to the
            // trimmed value used for the lookup.
            entity.Name = valueToAdd;
            items = database.Insert(entity);

            await database.CommitAsync();

            return items;
        });
    }

    /// <summary>
    /// Null elements are dropped, the rest are trimmed, and matching ignores case. Example: ["Red",
    /// " red", "Blue"] with "RED" stored trims to ["Red", "red", "Blue"], Except removes both red
    /// spellings, and only "Blue" is inserted.
    /// </summary>
    public async Task<List<T>> EnsureItemsExistAsync<T>(IEnumerable<string> values) where T : DictionaryEntity
    {
        if (values is null)
        {
            return [];
        }

        var valuesToAdd = values.Where(p => p is not null).Select(p => p.Trim()).ToList();
        var valuesToAddInLowerCase = valuesToAdd.Select(p => p.ToLower());

        return await _databaseFactory.RunInTransactionAsync(async database =>
        {
            var addedItems = await database.FindAll<T>(p => valuesToAddInLowerCase.Contains(p.Name.ToLower()))
                .ToListAsync();
            var newItems = valuesToAdd.Except(addedItems.Select(p => p.Name), StringComparer.OrdinalIgnoreCase).Distinct()
                .Select(p => (T)Activator.CreateInstance(typeof(T), p)).ToList();

            if (newItems.Any())
            {
                database.InsertRange(newItems);

                await database.CommitAsync();
            }

            // The final read is case-insensitive too. For example, asking for "Foo" when the
            // stored row is "foo" includes that row in the result.
            return await database.FindAll<T>(p => valuesToAddInLowerCase.Contains(p.Name.ToLower())).ToListAsync();
        });
    }
}
