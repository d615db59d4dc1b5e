/*
 * Describes an activity by its display name and by parameter and result lists, both starting
 * empty.
 */
namespace GalmeRo.Workflows.Contracts.Models.Parameters
{
    public sealed record ActivityInterface
    {
        public string DisplayName { get; set; }

        public List<ActivityParameter> Parameters { get; set; } = [];

        public List<ActivityResult> Results { get; set; } = [];
    }
}
