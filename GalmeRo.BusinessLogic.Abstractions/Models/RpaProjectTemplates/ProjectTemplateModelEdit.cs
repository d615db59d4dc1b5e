/*
 * Edit model that adds nothing to the template model it extends.
 */
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Models.RpaProjectTemplates;

public class ProjectTemplateModelEdit : ProjectTemplateModel
{
}
