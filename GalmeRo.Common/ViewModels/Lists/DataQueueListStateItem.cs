/*
 * Two counts, new and processing elements, shown in a queue's State column; the empty constructor
 * leaves both at zero.
 */
using GalmeRo.Common.Constants;

namespace GalmeRo.Common.ViewModels.Lists
{
	public sealed class DataQueueListStateItem
	{
		public DataQueueListStateItem()
		{
		}

		public DataQueueListStateItem(int newElementsCount, int processingElementsCount)
		{
			NewElementsCount = newElementsCount;
			ProcessingElementsCount = processingElementsCount;
		}

		public int NewElementsCount { get; set; }

		public int ProcessingElementsCount { get; set; }
	}
}
