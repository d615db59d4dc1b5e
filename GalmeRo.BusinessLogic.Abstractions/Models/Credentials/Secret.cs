/*
 * Record holding key and salt byte arrays; the arrays themselves remain mutable.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.Credentials;

public record Secret(byte[] Key, byte[] Salt);
