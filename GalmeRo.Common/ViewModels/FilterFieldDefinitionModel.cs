/*
 * Defines one custom filter field: its label, field id, value type, optional selector element and
 * the name of a lookup source type.
 */
using System;

using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.ViewModels
{
    public sealed class FilterFieldDefinitionModel
    {
        public FilterFieldDefinitionModel(string displayName, string fieldId, Type lookupSourceType, FilterValueTypes valueType = FilterValueTypes.String, FilterElements? filterSelectorElement = null)
        {
            // Select and SelectOrString value types require a selector element and throw
            // ArgumentException without one; every other value type accepts null.
            if ((valueType == FilterValueTypes.Select || valueType == FilterValueTypes.SelectOrString) && !filterSelectorElement.HasValue)
            {
                throw new ArgumentException("filterSelectorElement should be defined in case of selects usage");
            }

            DisplayName = displayName;
            FieldId = fieldId;
            ValueType = valueType;
            FilterElement = filterSelectorElement;
            // Keeps only the type's ToString() text, which is its full name, or null when no type
            // is given.
            LookupSourceType = lookupSourceType?.ToString();
        }

        public string FieldId { get; set; }

        public string DisplayName { get; set; }

        public FilterValueTypes ValueType { get; set; }

        public FilterElements? FilterElement { get; set; }

        public string LookupSourceType { get; set; }
    }
}
