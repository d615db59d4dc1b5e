using Microsoft.AspNetCore.Identity;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GalmeRo.Common.Common
{
	/// <summary>
	/// Represents a system master user with full permissions and access rights.
	/// </summary>
	/// <remarks>SystemMasterUser implements the IMasterUser interface to provide system-level user
	/// capabilities, such as unrestricted permissions and administrative access. This class is typically used in
	/// scenarios where elevated privileges are required, such as background processing or system maintenance
	/// operations. Use the Create method to obtain an instance for performing actions that require full system
	/// access.</remarks>
	public sealed class SystemMasterUser : IMasterUser
	{
		/// <summary>
		/// This fixed ID identifies the system user in stored records, so changing it orphans
		/// existing references.
		/// </summary>
		public const string USER_ID = "9f0660b0-7b65-4000-a603-07e43b8384dd";
		public const string USER_NAME = "System";

		/// <summary>
		/// Creates a new instance of the <see cref="SystemMasterUser"/> class.
		/// </summary>
		public static SystemMasterUser Create()
		{
			return new SystemMasterUser();
		}

		public string Id => USER_ID;
		public string Login => USER_NAME;
		public bool IsAdmin => true;
		public bool IsDeveloper => true;

		/// <summary>
		/// Has no await, so it runs synchronously and always returns true.
		/// </summary>
		public async Task<bool> HasPermissionAsync(PermissionEnum permission)
		{
			return true;
		}

		public Task<bool> CanModifyAsync(string objectName)
		{
			return Task.FromResult(true);
		}

		/// <summary>
		/// An empty group list here does not limit access: CheckAccessGroupAsync allows every
		/// group.
		/// </summary>
		public Task<List<long>> GetAccessGroupIdsAsync()
		{
			return Task.FromResult<List<long>>([]);
		}

		public Task<List<long>> GetAccessGroupIdsAsync(PermissionEnum permission)
		{
			return Task.FromResult<List<long>>([]);
		}

		public Task<UserLoginInfo> GetADLoginByIdAsync()
		{
			// There is no directory login; callers must handle a null result.
			return Task.FromResult<UserLoginInfo>(null);
		}

		public Task<Dictionary<long, string>> ListAvailableGroupsAsync()
		{
			return Task.FromResult<Dictionary<long, string>>([]);
		}

		public Task<bool> CanSetAccessGroupsAsync(PermissionEnum permission)
		{
			return Task.FromResult(true);
		}

		public Task<bool> CheckAccessGroupAsync(long? recordGroupId, PermissionEnum? requiredPermission = null)
		{
			return Task.FromResult(true);
		}

		public Task<List<AccessGroup>> ListAccessGroupsAsync(PermissionEnum permission)
		{
			return Task.FromResult<List<AccessGroup>>([]);
		}

		public Task<(string FullName, string Domain)> GetDomainUserAsync()
		{
			// Returns empty strings, not null, for the name and domain.
			return Task.FromResult((string.Empty, string.Empty));
		}

		public Task<List<PermissionEnum>> GetRolePermissionsAsync()
		{
			// Lists every defined permission, so any newly added one is included automatically.
			return Task.FromResult(Enum.GetValues<PermissionEnum>().ToList());
		}

		public HashSet<Enums.PatScope> GetUserTokenScopes()
		{
			return Enum.GetValues<PatScope>().ToHashSet();
		}

		public Task<bool> CanChangeIsPrivateAsync(IPrivateItemModel model)
		{
			return Task.FromResult(true);
		}

		public Task<bool> UsesPrivateItemsAsync()
		{
			return Task.FromResult(true);
		}
	}
}
