/*
 * Carries the id, name, description, project name and status text of a work definition, plus an
 * optional access group id and its name.
 */
namespace GalmeRo.Common.ViewModels
{
    public class DependentWorkDefinitionInputViewModel
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public long? AccessGroupId { get; set; }
        public string AccessGroupName { get; set; }

        public string ProjectName { get; set; }

        public string Status { get; set; }
    }
}
