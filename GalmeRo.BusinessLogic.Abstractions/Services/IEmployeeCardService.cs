/*
 * Declares lookup, update, empty creation and deletion of an employee card, each keyed by a string
 * user id.
 */
using System.Threading.Tasks;
using GalmeRo.BusinessLogic.Abstractions.Models.EmployeeCards;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IEmployeeCardService
    {
        Task<EmployeeCard> FindEmployeeCardByAssociatedUserIdAsync(string id);

        Task UpdateEmployeeCardAsync(string id, EmployeeCardModelEdit employeeCard);

        Task CreateEmptyEmployeeCardAsync(string userId);

        Task DeleteEmployeeCardAsync(string userId);
    }
}
