/*
 * Soft-stop flag and an integer delay for maintenance mode.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.Settings
{
    public class MaintenanceModeParams
    {
        public bool SoftStop { get; set; }

        public int Delay { get; set; }
    }
}
