/*
 * Data types grouped as secret types, held in a writable static array.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.Constants;

public static class RpaParameters
{
    public static DataType[] SecretTypes = [DataType.StandardCredential, DataType.AuthCredential];
}
