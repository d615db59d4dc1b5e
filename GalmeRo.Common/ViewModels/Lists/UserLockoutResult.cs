/*
 * Outcomes of a user lockout operation as an abstract record with three nested cases that callers
 * match by type.
 */
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.ViewModels.Lists
{
    public abstract record UserLockoutResult
    {
        public record UserNotFound : UserLockoutResult;
        public record OperationSucceeded : UserLockoutResult;
        public record OperationFailed : UserLockoutResult;
    }
}
