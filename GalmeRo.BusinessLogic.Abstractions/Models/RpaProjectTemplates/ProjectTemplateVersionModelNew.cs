/*
 * Template id, optional access group and a NuGet version that defaults to one built from
 * System.Version 0.0.
 */
using NuGet.Versioning;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Models.RpaProjectTemplates;

public sealed class ProjectTemplateVersionModelNew
{
    public long TemplateId { get; set; }

    public NuGetVersion Version { get; set; } = new(new System.Version());

    public long? AccessGroupId { get; set; }
}
