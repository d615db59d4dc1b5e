namespace GalmeRo.BusinessLogic.Abstractions.Models.EmployeeCards
{
    /// <summary>
    /// Employee card for edition
    /// </summary>
    public record EmployeeCardModelEdit : EmployeeCardModel
    {
    }
}
