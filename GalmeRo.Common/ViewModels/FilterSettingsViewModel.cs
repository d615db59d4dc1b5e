/*
 * Pairs the fast filter elements with the custom field definitions of a list. Both lists are kept
 * as the passed references and exposed read-only, so callers share the same list instances.
 */
using GalmeRo.Common.Models.Enums;

using System.Collections.Generic;

namespace GalmeRo.Common.ViewModels
{
    public sealed class FilterSettingsViewModel
    {
        private readonly List<FilterElements> _fastFilterElements;
        private readonly List<FilterFieldDefinitionModel> _customFilterElements;

        public FilterSettingsViewModel(List<FilterElements> fastFilterElements, List<FilterFieldDefinitionModel> customFilterElements)
        {
            _fastFilterElements = fastFilterElements;
            _customFilterElements = customFilterElements;
        }

        public List<FilterElements> FastFilterElements => _fastFilterElements;
        public List<FilterFieldDefinitionModel> CustomFilterElements => _customFilterElements;
    }
}
