using System.Collections.Generic;

namespace GalmeRo.Common.ViewModels
{
    /// <summary>
    /// Adds the rows of type T to the shared list page settings.
    /// </summary>
    public class IndexViewModel<T> : IndexViewModel
    {
        /// <summary>
        /// Элементы для списка
        /// </summary>
        public IEnumerable<T> ModelItems { get; set; }
    }
}
