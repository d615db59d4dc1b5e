/*
 * Carries a work definition's id, name, description, optional access group, project name and
 * status as plain settable properties.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.Agent;

public sealed class AgentDependentWorkDefinitionModel
{
	public long Id { get; set; }

	public string Name { get; set; }

	public string Description { get; set; }

	public long? AccessGroupId { get; set; }

	public string AccessGroupName { get; set; }

	public string ProjectName { get; set; }

	public string Status { get; set; }
}
