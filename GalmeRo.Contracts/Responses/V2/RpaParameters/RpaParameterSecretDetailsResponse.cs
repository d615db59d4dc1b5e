/*
 * Detail response for a secret RPA parameter: the shared model plus a long Id.
 */
using GalmeRo.Contracts.Models;

namespace GalmeRo.Contracts.Responses.V2.RpaParameters;

public sealed class RpaParameterSecretDetailsResponse : RpaParameterApiModel
{
    public long Id { get; set; }
}
