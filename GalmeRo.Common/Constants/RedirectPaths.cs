/*
 * Builds application paths from controller and action names through the injected LinkGenerator,
 * checking them against the route table on each call. Methods that take an id add it either as an
 * extra path segment or as a queueItemId query value.
 */
using Microsoft.AspNetCore.Routing;

namespace GalmeRo.Common.Constants;

public class RedirectPaths
{
    private readonly LinkGenerator _linkGenerator;

    public RedirectPaths(LinkGenerator linkGenerator)
    {
        _linkGenerator = linkGenerator;
    }

    /// <summary>
    /// GetPathByAction returns null when no route matches. These properties pass that null on,
    /// while MAIL_SETTINGS turns it into an empty string.
    /// </summary>
    public string ACCOUNT_CONFIRM_EMAIL => _linkGenerator.GetPathByAction("ConfirmEmail", "Account");

    public string ADMIN_EDIT_PATH => _linkGenerator.GetPathByAction("Edit", "Admin");

    public string ADMIN_GET_AD_USERS => _linkGenerator.GetPathByAction("GetADUsers", "Admin");
    
    public string AGENT_EDIT(long agentId)
    {
        string editAction = _linkGenerator.GetPathByAction("Edit", "Agents");
        // If the generated path is "/Agents/Edit", agentId 42 gives "/Agents/Edit/42". A null path
        // becomes empty in the interpolation, which gives "/42".
        return $"{editAction}/{agentId}";
    }

    public string DATA_EDIT(long dataId)
    {
        string editAction = _linkGenerator.GetPathByAction("Edit", "Data");
        return $"{editAction}/{dataId}";
    }

    public string MAIL_SETTINGS()
    {
        string editAction = _linkGenerator.GetPathByAction("Index", "MailSettings");
        return editAction ?? "";
    }

    public string WAREHOUSE_SETTINGS(long warehouseSettingsId)
    {
        string editAction = _linkGenerator.GetPathByAction("Edit", "WarehouseSettings");
        return $"{editAction}/{warehouseSettingsId}";
    }
    
    public string MAIL_ACCOUNT_EDIT(long mailAccountId)
    {
        string editAction = _linkGenerator.GetPathByAction("Edit", "MailAccounts");
        return $"{editAction}/{mailAccountId}";
    }

    public string QUEUE_CLONE_PATH(long queueItemId)
    {
        string createAction = _linkGenerator.GetPathByAction("CloneItem", "Queues");
        // The id goes into the query string rather than the path, for example "?queueItemId=5"
        // after the action path.
        return $"{createAction}?queueItemId={queueItemId}";
    }
    
    public string QUEUE_CANCEL_PATH(long queueItemId)
    {
        string createAction = _linkGenerator.GetPathByAction("CancelItem", "Queues");
        return $"{createAction}?queueItemId={queueItemId}";
    }
    
    public string QUEUE_DETAILS_PATH(long queueId)
    {
        string itemsAction = _linkGenerator.GetPathByAction("Index", "QueueItems");
        // The Index segment is added by hand, so a generated path of "/QueueItems" with queue 7
        // becomes "/QueueItems/Index/7".
        return $"{itemsAction}/Index/{queueId}";
    }

    public string MaintenancePath => _linkGenerator.GetPathByAction("MaintenancePageGet", "Settings");
    
    public string EmergencyModePath => _linkGenerator.GetPathByAction("SetEmergencyMode", "Settings");
}
