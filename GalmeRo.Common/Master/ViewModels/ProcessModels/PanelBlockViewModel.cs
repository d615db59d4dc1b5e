/*
 * Carries display data for one panel block through public properties. It has no logic of its own.
 */
namespace Master.ViewModels.ProcessModels
{
    public class PanelBlockViewModel
    {
        public string Type { get; set; }
        public string Group { get; set; }
        public int Position { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
        public string Color { get; set; }
    }
}
