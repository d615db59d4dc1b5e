/*
 * Keeps the records of stored files in the database and moves the file bytes through a warehouse
 * connection. Every storage call gets a connection holder for the entity. The holder is disposed
 * when the calling method returns. Most methods pick the warehouse settings in GetConnectionAsync:
 * the entity's own Setting first, then the provider's default for the type. CreateAsync fills in
 * the file metadata and saves the record before it uploads the bytes. When storage denies access,
 * the code throws a new UnauthorizedAccessException whose message is the storage name.
 */
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Warehouse;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.Exceptions;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.BusinessLogic.Services;

public class StoredEntityService : IStoredEntityService
{
	private readonly IWarehouseConnectionFactory _connectionFactory;
	private readonly IWarehouseSettingsProvider _warehouseSettingsProvider;

	public StoredEntityService(IWarehouseConnectionFactory connectionFactory, IWarehouseSettingsProvider warehouseSettingsProvider)
	{
		// Only the connection factory is checked here; a null factory throws ArgumentException.
		_connectionFactory = connectionFactory ?? throw new ArgumentException("Connection not created", nameof(connectionFactory));
		_warehouseSettingsProvider = warehouseSettingsProvider;
	}

	public async Task<TM> CreateAsync<TM>(IMasterDataBase context, TM storableEntity, Stream fileStream)
		where TM : class, IStoredEntity
	{
		// Storing the settings on the entity makes GetConnectionAsync use them rather than the
		// provider default.
		storableEntity.Setting = await _warehouseSettingsProvider.ExtractAsync<TM>(context);
		// The hash and size come from the same stream that is uploaded below.
		storableEntity.HashSum = fileStream.ComputeHash();
		storableEntity.Size = fileStream.Length;
		storableEntity.FileId = Guid.NewGuid();

		// From here on the entity returned by Insert is used for saving, uploading and the return
		// value.
		TM createdEntity = context.Insert(storableEntity);

		await context.SaveChangesWithoutTransactionCommitAsync();

		using WarehouseConnectionHolderBase<TM> connectionHolder = await GetConnectionAsync(createdEntity);

		try
		{
			await connectionHolder.Connection.CreateAsync(createdEntity, fileStream);
		}
		catch (UnauthorizedAccessException)
		{
			// The storage name is null when neither the entity nor the provider has settings.
			throw new UnauthorizedAccessException(await GetStorageNameAsync(createdEntity));
		}

		return createdEntity;
	}

	public async Task<bool> Connect<TM>(TM storableEntity) where TM : class, IStoredEntity
	{
		using WarehouseConnectionHolderBase<TM> connectionHolder = await GetConnectionAsync(storableEntity);
		connectionHolder.Connect();
		// The result is whatever EnsureConnected reports after Connect has been called.
		return connectionHolder.EnsureConnected();
	}

	public async Task<TM> EnsureHashAsync<TM>(IMasterDataBase context, TM storableEntity)
		where TM : class, IStoredEntity
	{
		using WarehouseConnectionHolderBase<TM> connectionHolder = await GetConnectionAsync(storableEntity);

		// Reads the stored file back, so the hash and size reflect what the warehouse holds, not a
		// local copy.
		Stream file = await connectionHolder.Connection.GetAsync(storableEntity);
		storableEntity.HashSum = file.ComputeHash();
		storableEntity.Size = file.Length;

		// An existing FileId is kept; a new one is set only when it is null.
		storableEntity.FileId ??= Guid.NewGuid();
		await context.SaveChangesWithoutTransactionCommitAsync();

		return storableEntity;
	}

	public async Task<Stream?> GetFileAsync<TM>(TM storableEntity)
		where TM : class, IStoredEntity
	{
		ArgumentNullException.ThrowIfNull(storableEntity);

		using WarehouseConnectionHolderBase<TM> connectionHolder = await _connectionFactory.GetConnectionAsync(storableEntity);

		// This connection comes straight from the factory with the entity, not through
		// GetConnectionAsync, so choosing the settings is up to the factory.
		try
		{
			return await connectionHolder.Connection.GetAsync(storableEntity);
		}
		catch (UnauthorizedAccessException)
		{
			throw new UnauthorizedAccessException(await GetStorageNameAsync(storableEntity));
		}
	}

	public async Task<bool> DeleteFileAsync<TM>(TM storableEntity) where TM : class, IStoredEntity
	{
		// Unlike GetFileAsync, a null entity gives false here and no exception.
		if (storableEntity is null)
		{
			return false;
		}

		using WarehouseConnectionHolderBase<TM> connectionHolder = await GetConnectionAsync(storableEntity);

		try
		{
			await connectionHolder.Connection.DeleteAsync(storableEntity);
		}
		catch (UnauthorizedAccessException)
		{
			throw new UnauthorizedAccessException(await GetStorageNameAsync(storableEntity));
		}

		return true;
	}

	private async Task<string?> GetStorageNameAsync<TM>(TM item)
		where TM : class, IStoredEntity
	{
		// Uses the same fallback as GetConnectionAsync but returns null instead of throwing, so
		// the rethrow in a catch block is not replaced by ItemNotFoundException.
		WarehouseSetting? settings = item.Setting ?? await _warehouseSettingsProvider.ExtractAsync<TM>();
		return settings?.Name;
	}

	private async Task<WarehouseConnectionHolderBase<TM>> GetConnectionAsync<TM>(TM item)
		where TM : class, IStoredEntity
	{
		// For example, an entity with a null Setting uses the default for TM. If that is also
		// null, the next check throws.
		WarehouseSetting? settings = item.Setting ?? await _warehouseSettingsProvider.ExtractAsync<TM>();

		if (settings is null)
		{
			throw new ItemNotFoundException("Warehouse settings not found");
		}

		// The settings' Type and Configuration decide which kind of connection the factory builds.
		WarehouseConnectionHolderBase<TM> connectionHolder = await _connectionFactory.GetConnectionAsync<TM>(settings.Type, settings.Configuration);
		return connectionHolder;
	}
}
