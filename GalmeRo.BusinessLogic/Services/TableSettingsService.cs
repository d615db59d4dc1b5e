/*
 * Stores and updates per-user list display settings, each row keyed by controller name plus user
 * id, through the master database factory. Reads and most writes use the injected current user,
 * while the timer update uses the user passed in by the caller. Writes run inside a factory
 * transaction and are saved by the commit at the end of each lambda. A full update either inserts
 * the incoming object or copies its scalar fields onto the saved row and syncs its column settings
 * by set difference.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Comparers;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Services.Abstractions;

namespace GalmeRo.BusinessLogic.Services;

public class TableSettingsService : ITableSettingsService
{
    private readonly IMasterDatabaseFactory _databaseFactory;
    private readonly IMasterUser _user;

    public TableSettingsService(IMasterDatabaseFactory databaseFactory, IMasterUser user)
    {
        _databaseFactory = databaseFactory;
        _user = user;
    }
    
    /// <summary>
    /// Looks up the row whose ControllerName equals the list name for the current user; returns
    /// null when there is none.
    /// </summary>
    public async Task<TableSettings?> ListTableSettingsAsync(string listName)
    {
        return await _databaseFactory.QuerySingleAsync<TableSettings?>(settings => 
            settings.FirstOrDefaultAsync(p => p.ControllerName == listName && p.UserId == _user.Id));
    }
    public async Task UpdateTableSettingsAsync(TableSettings newTableSettings)
    {
        // Обработка изменений в коллекции
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            // The lookup matches on the incoming controller name and the current user, not on any
            // id carried by the incoming object.
            var savedTableSettings = await db.FindAsync<TableSettings>(p => p.ControllerName == newTableSettings.ControllerName && p.UserId == _user.Id);
            if (savedTableSettings is null)
            {
                // The incoming object is inserted as is, with its column settings, after being
                // stamped with the current user's id.
                newTableSettings.UserId = _user.Id;
                db.Insert(newTableSettings);
            }
            else
            {
                savedTableSettings.SuccessPeriod = newTableSettings.SuccessPeriod;
                savedTableSettings.AutoRefreshEnabled = newTableSettings.AutoRefreshEnabled;
                savedTableSettings.AutoRefreshInterval = newTableSettings.AutoRefreshInterval;
                savedTableSettings.ExtendedSettings = newTableSettings.ExtendedSettings;
                //обновление колонок, новые добавляются, удаленные удаляются
                var columnAddedItems = newTableSettings.ColumnSettings.Except(savedTableSettings.ColumnSettings, new TableColumnSettingComparer()).Select(p =>
                {
                    // New columns are linked to the existing parent row; ToList runs this mutation
                    // before InsertRange sees the items.
                    p.TableSettingsId = savedTableSettings.Id;
                    return p;
                }).ToList();
                var columnDeletedItems = savedTableSettings.ColumnSettings.Except(newTableSettings.ColumnSettings, new TableColumnSettingComparer()).ToList();
                db.Update(savedTableSettings);
                db.InsertRange(columnAddedItems);
                db.RemoveRange(columnDeletedItems);
            }
            await db.CommitAsync();
        });
    }

    public async Task UpdateTimerStatusAsync(string listName, bool autoRefreshEnabled, IMasterUser user)
    {
        // Обработка изменений в таймере
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            // Попытка поиска настроки списка
            var savedTableSettings = await db.FindAsync<TableSettings>(p => p.ControllerName == listName && p.UserId == user.Id);
            if (savedTableSettings == null)
            {
                // Default row for a list that has no settings yet; its AutoRefreshEnabled is then
                // overwritten by the argument below.
                savedTableSettings = new()
                {
                    ControllerName = listName,
                    SuccessPeriod = null,
                    AutoRefreshEnabled = true,
                    AutoRefreshInterval = 30,
                    ExtendedSettings = null,
                    UserId = user.Id
                };
                db.Insert(savedTableSettings);
            }
            
            savedTableSettings.AutoRefreshEnabled = autoRefreshEnabled;
            await db.CommitAsync();
        });
    }

    public async Task DeleteTableSettingsAsync(int id)
    {
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            var tableSetting = await db.GetByIdOrThrowAsync<TableSettings>(id);
            // Column settings are removed together with the parent in the same commit.
            db.RemoveRange(tableSetting.ColumnSettings);
            db.Remove(tableSetting);
            await db.CommitAsync();
        });
    }

    public async Task ResetSuccessPeriodAsync()
    {
        //изменение периода выполнения на сегодня
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            // The Today section's enum name is used as the controller name; if this user has no
            // such row, nothing is changed or committed.
            var tableSettingsToday = await db.FindAsync<TableSettings>(p => p.ControllerName == Sections.Today.ToString() && p.UserId == _user.Id);
            if (tableSettingsToday is not null)
            {
                tableSettingsToday.SuccessPeriod = PeriodExt.Today;
                db.Update(tableSettingsToday);
                await db.CommitAsync();
            }
        });
    }
}
