/*
 * Starts the resource-freeing work asynchronously.
 */
using System.Threading.Tasks;

namespace GalmeRo.Common.Services.Abstractions;

public interface IFreeResourcesService
{
    Task StartAsync();
}
