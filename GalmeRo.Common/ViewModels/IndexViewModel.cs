using GalmeRo.Common.Models.Enums;


namespace GalmeRo.Common.ViewModels
{
    /// <summary>
    /// Base for list pages; shared settings that do not depend on the row type.
    /// </summary>
    public abstract class IndexViewModel
    {
        /// <summary>
        /// Имя контроллера по-умолчанию
        /// </summary>
        public string ControllerName { get; set; }

        /// <summary>
        /// Дата от которой нужно получить статистику
        /// </summary>
        public PeriodExt? SuccessPeriod { get; set; }

        /// <summary>
        /// Whether the page may refresh itself.
        /// </summary>
        public bool AllowsAutoRefresh { get; set; }
    }
}
