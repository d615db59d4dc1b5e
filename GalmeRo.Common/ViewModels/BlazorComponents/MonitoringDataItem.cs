/*
 * One displayed data entry: a label, an integer value, a link string and a System.Drawing color.
 */
using System.Drawing;

namespace GalmeRo.Common.ViewModels.BlazorComponents
{
    public class MonitoringDataItem
    {
        public string Label { get; set; }
        public int Value { get; set; }
        public string Link { get; set; }
        public Color Color { get; set; }
    }
}
