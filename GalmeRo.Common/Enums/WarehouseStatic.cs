/*
 * Defines the warehouse provider and entity enums, a lookup from type-name strings to entities,
 * and the ids of the default warehouses.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalmeRo.Common.Constants;

namespace GalmeRo.Common.Enums;

public static class WarehouseStatic
{
    public enum WarehouseProviderType
    {
        MasterDb,
        LocalFileSystem,
    }

    public enum WarehouseEntities
    {
        ProjectVersions,
        DependencyVersions,
        ProjectTemplateVersions,
        QueueItemAttachmentFile,
        NugetFile,
        Workflow,
        CredentialFile,
    }

    /// <summary>
    /// Both "DependencyVersion" and "NugetFile" map to DependencyVersions, and no key maps to
    /// NugetFile, Workflow or CredentialFile. Lookup is case-sensitive.
    /// </summary>
    private static readonly Dictionary<string, WarehouseEntities> _warehouseEntitiesDict = new Dictionary<string, WarehouseEntities>
    {
        {"RpaProjectVersion", WarehouseEntities.ProjectVersions},
        {"RpaProjectTemplateVersion", WarehouseEntities.ProjectTemplateVersions},
        {"DependencyVersion", WarehouseEntities.DependencyVersions},
        {"DataQueueItemAttachmentFile", WarehouseEntities.QueueItemAttachmentFile},
        {"NugetFile", WarehouseEntities.DependencyVersions },
    };

    /// <summary>
    /// Wraps the private dictionary without copying it. It must stay declared after that
    /// dictionary, because static fields initialize in order; moved earlier, it would receive null
    /// and throw.
    /// </summary>
    public static readonly ReadOnlyDictionary<string, WarehouseEntities> WarehouseEntitiesDict =
        new(_warehouseEntitiesDict);

    public static readonly long[] DefaultWarehouses =
    {
        Warehouses.DEFAULT_WAREHOUSE_SETTINGS_ID, Warehouses.DEFAULT_LOCAL_WAREHOUSE_SETTINGS_ID
    };
}
