/*
 * Column definition for a list grid. CreateDefault fills it from a field name, a title and any
 * IColumnDefinition layout source, such as the column attribute.
 */
namespace GalmeRo.Common.ViewModels
{
    /// <summary>
    /// Describe list (JSON Object) column definition
    /// https://tabulator.info/docs/5.4/columns#definition
    /// </summary>
    public sealed class ColumnDefinitionModel : IColumnDefinition
    {
        public string Field { get; set; }
        public string Title { get; set; }
        public string Sorter { get; set; }
        public string Formatter { get; set; }
        public string TitleFormatter { get; set; }
        public bool Visible { get; set; }
        public bool HeaderSort { get; set; }

        public int Width { get; set; }
        public int MinWidth { get; set; }
        public int? MaxWidth { get; set; }

        public bool Frozen { get; set; }
        public ColumnResponsivePriority Responsive { get; set; }
        /// <summary>
        /// Nullable so that a null WidthGrow from the layout source, which the attribute gives when
        /// a fixed width is set, carries through unchanged.
        /// </summary>
        public int? WidthGrow { get; set; }
        public int? WidthShrink { get; set; }
        public bool HeaderTooltip { get; set; }

        /// <summary>
        /// Builds the formatter name from the list and field, so list "users" with field "Name"
        /// gives "users_Name_formatter". TitleFormatter, MaxWidth and WidthShrink are not copied
        /// and stay null, and HeaderTooltip is always true.
        /// </summary>
        public static ColumnDefinitionModel CreateDefault(string listName, string field, string title, IColumnDefinition layoutDefinitions) =>
            new()
            {
                Field = field,
                Title = title,
                Formatter = listName + "_" + field + "_formatter",
                Visible = layoutDefinitions.Visible,
                Sorter = layoutDefinitions.Sorter,
                HeaderSort = layoutDefinitions.HeaderSort,
                Width = layoutDefinitions.Width,
                MinWidth = layoutDefinitions.MinWidth,
                Frozen = layoutDefinitions.Frozen,
                Responsive = layoutDefinitions.Responsive,
                WidthGrow = layoutDefinitions.WidthGrow,
                HeaderTooltip = true
            };
    }
}
