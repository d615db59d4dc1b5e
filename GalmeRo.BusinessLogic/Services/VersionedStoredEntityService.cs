/*
 * Serves versioned stored entities and their file contents from the master database. A derived
 * class decides which version a base entity id and optional version string resolve to, and the
 * file overload hands that version to the stored entity service to get the stream.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.BusinessLogic.Services;

public abstract class VersionedStoredEntityService<Tb, T> : IVersionedStoredEntityService<Tb, T>
	where Tb : class
	where T : class, IVersionedStoredEntity
{
	private readonly IMasterDatabaseFactory _databaseFactory;
	private readonly IStoredEntityService _storedEntityService;

	/// <summary>
	/// Derived classes define how a base entity id and optional version string pick one version.
	/// </summary>
	public abstract Task<T> FindVersionAsync(long baseEntityId, string? version = null);

	protected VersionedStoredEntityService(IMasterDatabaseFactory databaseFactory,
		IStoredEntityService storedEntityService)
	{
		_databaseFactory = databaseFactory;
		_storedEntityService = storedEntityService;
	}

	public async Task<T> GetVersionAsync(long versionId, GalmeRo.Common.Identity.IMasterUser? customUser = null)
	{
		// Looks up by the version's own key, not the base entity id.
		return await _databaseFactory.GetByIdOrThrowAsync<T>(versionId, customUser: customUser);
	}

	public async Task<T> GetVersionAsync(Guid fileId)
	{
		// Takes the first row with this FileId, so duplicate file ids raise no error.
		return await _databaseFactory.QuerySingleAsync<T>(async versions => await versions.FirstOrDefaultAsync(x => x.FileId == fileId));
	}

	/// <summary>
	/// Return stream current active version of resource
	/// </summary>
	public async Task<Stream> GetFileAsync(long baseEntityId, string? version)
	{
		var versionEntity = await FindVersionAsync(baseEntityId, version);

		// The version is resolved first because the stored entity service reads files from a
		// version entity, not from ids.
		return await _storedEntityService.GetFileAsync(versionEntity);
	}

	/// <summary>
	/// Return stream of the given version of resource
	/// </summary>
	public async Task<Stream> GetFileAsync(T version)
	{
		return await _storedEntityService.GetFileAsync(version);
	}
}
