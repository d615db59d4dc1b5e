/*
 * Result record with a success flag and a list of secret entities that failed.
 */
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.BusinessLogic.Abstractions.Models.Credentials;

public record ReEncryptReport(bool IsSuccess, List<ISecretEntity> FailedSecrets);
