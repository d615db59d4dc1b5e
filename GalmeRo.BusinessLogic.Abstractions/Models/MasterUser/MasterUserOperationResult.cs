/*
 * Result of a user operation: Succeed carries the resulting user, and Failed carries the ASP.NET
 * Core Identity result with its errors.
 */
using Microsoft.AspNetCore.Identity;
using GalmeRo.Common.UserAuth;


namespace GalmeRo.BusinessLogic.Abstractions.Models.MasterUser;


public abstract record MasterUserOperationResult
{
    public sealed record Succeed(MasterAppUser User) : MasterUserOperationResult;
    public sealed record Failed(IdentityResult Result) : MasterUserOperationResult;
}
