/*
 * Keeps cancellation tokens under string keys: AddToken hands one out and CancelToken cancels by
 * key.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Services;
public interface ICancellationService
{
    CancellationToken AddToken(string key);
    void CancelToken(string key);
}
