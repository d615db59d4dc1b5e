/*
 * New-template model; extends the version model and adds no members.
 */
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Models.RpaProjectTemplates;

public class ProjectTemplateModelNew : ProjectTemplateVersionModel
{
}
