namespace GalmeRo.BusinessLogic.Abstractions.Models.EmployeeCards
{
    /// <summary>
    /// Employee card
    /// </summary>
    public record EmployeeCardModel
    {
        /// <summary>
        /// Emplyee ID
        /// </summary>
        public string? EmployeeId { get; set; } = null;

        /// <summary>
        /// Employee full name (first name, middle name, surname)
        /// </summary>
        public string? EmployeeFullName { get; set; } = null;

        /// <summary>
        /// Department name
        /// </summary>
        public string? DepartmentName { get; set; } = null;

        /// <summary>
        /// Department ID
        /// </summary>
        public string? DepartmentId { get; set; } = null;
    }

}
