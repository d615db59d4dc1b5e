using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Common.ViewModels
{
    /// <summary>
    /// Queue entity with description, groups and element counts for the list.
    /// </summary>
    public class QueueViewModel
    {
        /// <summary>
        /// Очередь
        /// </summary>
        public DataQueue Queue { get; set; }

        /// <summary>
        /// Описание
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Группы, в которых она состоит
        /// </summary>
        public string[] GroupNames { get; set; }

        /// <summary>
        /// Количество новых элементов очереди
        /// </summary>
        public int NewElementsCount { get; set; }

        /// <summary>
        /// Count of elements currently being processed, beside the count of new ones.
        /// </summary>
        public int ProcessingElementsCount { get; set; }
    }
}
