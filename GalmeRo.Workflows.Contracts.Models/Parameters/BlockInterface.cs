/*
 * Describes a block by its port list, which starts empty, a port composition value and a flag for
 * an error path.
 */
using GalmeRo.Workflows.Contracts.Models.Enums;
using GalmeRo.Workflows.Contracts.Models.Presentation;

namespace GalmeRo.Workflows.Contracts.Models.Parameters
{
    public sealed record BlockInterface
    {
        public List<ActivityPort> Ports { get; set; } = [];

        public PortCompositions PortComposition { get; set; }

        public bool HasErrorPath { get; set; }
    }
}
