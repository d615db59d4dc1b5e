/*
 * Carries the user id that an external sign-in provider reports.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.MasterAuth;


public record MasterAuthModel(string ExternalProviderUserId);
