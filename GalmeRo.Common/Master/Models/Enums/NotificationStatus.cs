/*
 * Flag values combine by bitwise OR, so Failed | Stopped gives 9.
 */
using System;

namespace Master.Models.Enums
{
    [Flags]
    public enum NotificationStatus
    {
        Failed = 1,
        Disconnected = 2,
        Stopped = 8
    }
}
