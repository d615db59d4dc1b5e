/*
 * Contract for one asynchronous database initialization step.
 */
namespace Master.Data;

public interface IDbInitializer
{
    Task InitializeAsync();
}
