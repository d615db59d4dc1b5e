using System.Linq;

namespace GalmeRo.Common.Models.BlazorModels;

/// <summary>
/// Класс для предоставления списка комбобоксов с количеством <see cref="ParameterList.Items"/> на 1 больше чем исходный список.
/// Данный класс содержит всегда данные 1 дополнительной строки по умолчанию с Id=-1 и Name=string.Empty
/// </summary>
public class ParameterList
{
    /// <summary>
    /// Конструктор класса создания списка комбобоксов
    /// </summary>
    /// <param name="items"></param>
    public ParameterList(IEnumerable<ComboBoxItem> items)
    {
        // The source is materialized once, so it is enumerated a single time and its Count can
        // size the list.
        List<ComboBoxItem> itemsList = items.ToList();

        _list = new List<ComboBoxItem>(itemsList.Count + 1);
        // The blank entry with Id -1 always comes first. For 3 source items, Items holds 4, and
        // index 0 is the blank one.
        _list.Add(new ComboBoxItem(-1, string.Empty));
        _list.AddRange(itemsList);
    }

    private readonly List<ComboBoxItem> _list;

    /// <summary>
    /// Список элементов комбобокса
    /// </summary>
    public List<ComboBoxItem> Items => _list;
}
