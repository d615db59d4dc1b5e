/*
 * Fetches the facade for one host by its numeric id.
 */
using GalmeRo.Common.Models.Entities;
using System.Threading.Tasks;

namespace GalmeRo.Common.Services.Abstractions;

public interface IHostFacadesService
{
    Task<HostFacade> GetByHostIdAsync(long hostId);
}
