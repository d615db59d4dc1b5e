/*
 * Optional per-table extras; ShowDefaultQueueOnly is null when not set.
 */
namespace GalmeRo.Common.ViewModels
{
    public class TableExtendedSettings
    {
        public bool? ShowDefaultQueueOnly { get; set; }
    }
}
