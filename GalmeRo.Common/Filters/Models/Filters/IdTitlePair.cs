/*
 * Numeric id with an optional title; the one-argument constructor leaves Title null.
 */
namespace GalmeRo.Common.Filters.Models.Filters;

public sealed class IdTitlePair
{
    public IdTitlePair(long id)
    {
        Id = id;
    }


    public IdTitlePair(long id, string title)
    {
        Id = id;
        Title = title;
    }


    public long Id { get; set; }

    public string Title { get; set; }
}
