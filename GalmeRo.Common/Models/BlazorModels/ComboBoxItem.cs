namespace GalmeRo.Common.Models.BlazorModels;

/// <summary>
/// [Id, Name] комбо бокса.
/// </summary>
public class ComboBoxItem
{
    public ComboBoxItem(long id, string name)
    {
        // Id is stored as int although callers pass a long, so the id must fit in the int range.
        Id = (int)id;
        Name = name;
    }

    public int Id { get; set; }
    public string Name { get; set; }
}
