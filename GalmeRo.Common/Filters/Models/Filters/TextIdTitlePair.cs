/*
 * String-keyed counterpart of IdTitlePair; the one-argument constructor leaves Title null.
 */
namespace GalmeRo.Common.Filters.Models.Filters;

public sealed class TextIdTitlePair
{
    public TextIdTitlePair(string id)
    {
        Id = id;
    }


    public TextIdTitlePair(string id, string title)
    {
        Id = id;
        Title = title;
    }


    public string Id { get; set; }

    public string Title { get; set; }
}
