/*
 * Reduces a DictionaryEntity to its id and name. DependencyVersionListItem uses it, for example,
 * to show a version's license.
 */
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Common.ViewModels
{
    public sealed class DictionaryItem
    {
        public DictionaryItem() { }

        public DictionaryItem(DictionaryEntity item)
        {
            Id = item.Id;
            Name = item.Name;
        }

        public long Id { get; set; }

        public string Name { get; set; }
    }
}
