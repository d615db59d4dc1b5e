/*
 * Exposes feature flags from the FeatureManagement configuration section through process-wide
 * static state. InitializedFeatureManagement must run first: it binds the section both into a
 * typed FeatureManagement object and into a name-to-bool dictionary. Each flag accessor calls
 * EnsureInitialized, which throws InvalidOperationException before initialization, then returns
 * one property of the typed object. ListEnabledFeatures reads only the dictionary and performs no
 * initialization check, so before initialization it returns an empty list.
 */
using System.Collections.Concurrent;
using Microsoft.Extensions.Configuration;
using GalmeRo.Infrastructure.Models.Settings;

namespace GalmeRo.Infrastructure;

public static class MasterFeatureManager
{
    /// <summary>
    /// Not readonly because initialization replaces it; until then it holds the class's default
    /// values.
    /// </summary>
    private static FeatureManagement FeatureManagement = new();
    private static readonly ConcurrentDictionary<string, bool> Features = new();
    private static bool isInitialized = false;

    // first method should be executed on application start
    public static void InitializedFeatureManagement(IConfiguration configuration)
    {
        var section = configuration.GetSection("FeatureManagement");
        // GetSection returns an empty section rather than null when the key is absent, so a
        // missing section still marks the manager initialized with default flags.
        if (section != null)
        {
            // Get returns null for an empty section, hence the fallback to a default instance.
            FeatureManagement = section.Get<FeatureManagement>() ?? new FeatureManagement();
            // Every child key of the section becomes a dictionary entry, including keys that
            // FeatureManagement has no property for, which ListEnabledFeatures then reports.
            section.Bind(Features);

            isInitialized = true;
        }
    }

    /// <summary>
    /// Every accessor below follows this pattern: throw if uninitialized, otherwise return the
    /// matching FeatureManagement property.
    /// </summary>
    public static bool IsSysAdminController()
    {
        EnsureInitialized();
        return FeatureManagement.SysAdminController;
    }

    public static bool IsProjectHashSum()
    {
        EnsureInitialized();
        return FeatureManagement.ProjectHashSum;
    }

    public static bool IsQueueForms()
    {
        EnsureInitialized();
        return FeatureManagement.QueueForms;
    }

    public static bool IsActiveUsersMonitoring()
    {
        EnsureInitialized();
        return FeatureManagement.ActiveUsersMonitoring;
    }

    public static bool IsOldMailClient()
    {
        EnsureInitialized();
        return FeatureManagement.OldMailClient;
    }

    public static bool IsAgentStateChecker()
    {
        EnsureInitialized();
        return FeatureManagement.AgentStateChecker;
    }

    public static bool IsIdp()
    {
        EnsureInitialized();
        return FeatureManagement.Idp;
    }

    public static bool IsAuditAPI()
    {
        EnsureInitialized();
        return FeatureManagement.AuditAPI;
    }

    public static bool IsTaskItemsLimitWithLock()
    {
        EnsureInitialized();
        return FeatureManagement.TaskItemsLimitWithLock;
    }

    public static bool IsIdpImageProcessing()
    {
        EnsureInitialized();
        return FeatureManagement.IdpImageProcessing;
    }

    public static bool IsUserGroupToAccessGroupPermissions()
    {
        EnsureInitialized();
        return FeatureManagement.UserGroupToAccessGroupPermissions;
    }

    public static bool IsDetailedAuditEnabled()
    {
        EnsureInitialized();
        return FeatureManagement.IsDetailedAuditEnabled;
    }

    public static bool IsWorkflowCustomActivity()
    {
        EnsureInitialized();
        return FeatureManagement.WorkflowCustomActivity;
    }

    public static bool IsRpaParametersSecretApiV2Controller()
    {
        EnsureInitialized();
        return FeatureManagement.RpaParametersSecretApiV2Controller;
    }

    public static bool EventSubscriptions()
    {
        EnsureInitialized();
        return FeatureManagement.EventSubscriptions;
    }

    public static bool IsAgentMonitoring()
    {
        EnsureInitialized();
        return FeatureManagement.AgentMonitoring;
    }

    public static bool UseNewMethodForCloningDataQueueItem()
    {
        EnsureInitialized();
        return FeatureManagement.UseNewMethodForCloningDataQueueItem;
    }

    public static bool RejectDuplicateAgentSession()
    {
        EnsureInitialized();
        return FeatureManagement.RejectDuplicateAgentSession;
    }

    public static bool SkipStoppingAgentOnStartFailed()
    {
        EnsureInitialized();
        return FeatureManagement.SkipStoppingAgentOnStartFailed;
    }

    public static List<string> ListEnabledFeatures()
    {
        // Example: Idp=true and AuditAPI=false in the section yield a list containing only Idp.
        return Features.Where(x => x.Value)
            .Select(x => x.Key)
            .ToList();
    }

    private static void EnsureInitialized()
    {
        if (!isInitialized)
            throw new InvalidOperationException($"{nameof(MasterFeatureManager)} is not initialized");
    }
}
