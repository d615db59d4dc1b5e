/*
 * Data-protection identifiers and key lifetime. KeyLifetime is a writable static field set to 3650
 * days, about ten years.
 */
using System;

namespace GalmeRo.Common.Constants;

public static class DataProtection
{
    public const string PROTECTOR_PURPOSE = "Master.Services.CredentialManager";
    public const string APPLICATION_DISCRIMINATOR = "EVVIVIO_Master";
    public static TimeSpan KeyLifetime = TimeSpan.FromDays(3650);
}
