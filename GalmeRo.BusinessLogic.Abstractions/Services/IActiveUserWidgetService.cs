/*
 * One call that asynchronously returns an active user count as an int.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface IActiveUserWidgetService
{
	Task<int> GetActiveUsersCount();
}
