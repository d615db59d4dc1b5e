/*
 * Project edit record that adds the dependent work definitions, starting as an empty list.
 */
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Models.RpaProjects;

public record ProjectModelEdit : ProjectModel
{
    public List<WorkDefinitionListItem>? DependentWorkDefinitions { get; set; } = new();
}
