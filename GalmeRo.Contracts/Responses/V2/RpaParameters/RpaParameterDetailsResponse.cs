/*
 * Extends the shared RPA parameter model with an Id for detail responses.
 */
using GalmeRo.Contracts.Models;

namespace GalmeRo.Contracts.Responses.V2.RpaParameters;

public sealed class RpaParameterDetailsResponse : RpaParameterApiModel
{
    public int Id { get; set; }
}
