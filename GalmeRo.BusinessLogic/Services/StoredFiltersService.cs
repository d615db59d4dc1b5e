/*
 * Saves and reads named filter sets per list and per user. The database factory runs the queries,
 * and each write runs inside RunInTransactionAsync with an explicit CommitAsync. Every read maps a
 * stored set to a model through Map, which keeps only items whose FieldId has a matching entry in
 * the supplied field definitions. Update inserts a new set or changes an existing one and returns
 * its Id.
 */
using Microsoft.EntityFrameworkCore;

using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.ViewModels;

using Models = GalmeRo.Common.Filters.Models.Filters;

namespace GalmeRo.BusinessLogic.Services;

public sealed class StoredFiltersService : IStoredFiltersService
{
	private readonly IMasterDatabaseFactory _databaseFactory;

	public StoredFiltersService(IMasterDatabaseFactory databaseFactory)
	{
		_databaseFactory = databaseFactory;
	}

	/// <summary>
	/// Sets of the given list and user are listed with favorites first, then by title; for example,
	/// a favorite "B" comes before a non-favorite "A".
	/// </summary>
	public async Task<List<Models.StoredFilterSetModel>> List(string listName, FilterSettingsViewModel fieldDefinitions, IMasterUser user)
		=> (await _databaseFactory.QueryAsync<StoredFilterSet, Models.StoredFilterSetModel>(
			async items => await items.Where(f => f.ListName == listName && f.UserId == user.Id)
					.OrderByDescending(x => x.IsFavorite)
					.ThenBy(x => x.Title)
					.Select(x => Map(x, fieldDefinitions))
					.ToListAsync())).ToList();

	public async Task<Models.StoredFilterSetModel?> GetById(long id, FilterSettingsViewModel fieldDefinitions)
	{
		StoredFilterSet filterSets = await _databaseFactory.GetByIdAsync<StoredFilterSet>(id);

		// Returns null when no set has this id.
		return filterSets is not null
			? Map(filterSets, fieldDefinitions)
			: null;
	}

	public async Task<long> Update(Models.StoredFilterSetModel filterSet, FilterSettingsViewModel fieldDefinitions, IMasterUser user)
	{
		return (await _databaseFactory.RunInTransactionAsync(async (database) =>
		{
			StoredFilterSet updatedSet = await UpdateFilterSet(filterSet, database, user);
			await database.CommitAsync();

			// The Id is read after CommitAsync, so a newly inserted set reports the Id it was
			// saved with.
			return (long?)updatedSet.Id;
		}))!.Value;
	}

	public async Task ToggleFavoriteStatus(long id, bool isFavorite)
		=> await _databaseFactory.RunInTransactionAsync(async (database) =>
		{
			// A missing id makes no change and raises no error; the same holds in Delete.
			StoredFilterSet? filter = await database.GetByIdAsync<StoredFilterSet>(id);

			if (filter is not null)
			{
				filter.ToggleFavoriteStatus(isFavorite);
				await database.CommitAsync();
			}
		});

	public async Task Delete(long filterSetId)
		=> await _databaseFactory.RunInTransactionAsync(async (database) =>
		{
			StoredFilterSet? filter = await database.GetByIdAsync<StoredFilterSet>(filterSetId);

			if (filter is not null)
			{
				database.Remove(filter);
				await database.CommitAsync();
			}
		});

	private async Task<StoredFilterSet> UpdateFilterSet(Models.StoredFilterSetModel filterSet, IMasterDataBase database, IMasterUser user)
	{
		// A null model throws here, inside the transaction, before anything is read or written.
		if (filterSet is null)
		{
			throw new ArgumentNullException(nameof(filterSet));
		}

		StoredFilterSet? filterSetToSave = null;

		if (filterSet.Id.HasValue)
		{
			filterSetToSave = await database.GetByIdAsync<StoredFilterSet>(filterSet.Id.Value);
		}

		// A new set is created when the model has no Id or its Id matches no row; for example, Id
		// 5 with no row 5 inserts a new set owned by this user.
		if (filterSetToSave is null)
		{
			filterSetToSave = new StoredFilterSet(filterSet, user.Id);
			database.Insert(filterSetToSave);
		}
		else
		{
			// An existing set is updated and given the current user's Id as well.
			filterSetToSave.Update(filterSet, user.Id);
			database.Update(filterSetToSave);
		}

		return filterSetToSave;
	}

	private static Models.StoredFilterSetModel Map(StoredFilterSet filterSet, FilterSettingsViewModel fieldDefinitions)
		=> new()
		{
			Id = filterSet.Id,
			ListName = filterSet.ListName,
			Title = filterSet.Title,
			IsFavorite = filterSet.IsFavorite,

			CustomFilters = filterSet.Items
				.Where(x => fieldDefinitions.CustomFilterElements.Exists(el => el.FieldId == x.FieldId))
				.Select(c => new Models.CustomFilterItem
				{
					Id = c.Id,
					CustomFilterSetId = filterSet.Id,
					FieldId = c.FieldId,
					DisplayName = fieldDefinitions.CustomFilterElements.First(fd => fd.FieldId == c.FieldId).DisplayName,
					ValueType = fieldDefinitions.CustomFilterElements.First(fd => fd.FieldId == c.FieldId).ValueType,
					ConditionOperator = c.ConditionOperator,
					Value = c.Value,
					FilterElement = fieldDefinitions.CustomFilterElements.First(fd => fd.FieldId == c.FieldId).FilterElement
				})
				.ToList()
		};
}
