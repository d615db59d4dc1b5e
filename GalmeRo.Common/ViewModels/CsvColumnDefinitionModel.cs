namespace GalmeRo.Common.ViewModels;

/// <summary>
/// Create csv column definitions
/// https://tabulator.info/docs/5.4/format#column-csv
/// </summary>
public sealed class CsvColumnDefinitionModel
{
    public string Title { get; set; }

    /// <summary>
    /// Only a title is sent for each export column.
    /// </summary>
    public CsvColumnDefinitionModel(string title)
    {
        Title = title;
    }
}
