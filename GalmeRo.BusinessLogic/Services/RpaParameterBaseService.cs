/*
 * Reads and writes the stored value of a parameter, keeping credential values encrypted at rest. A
 * read first looks for a per-agent override row that matches the parameter and the agent, then
 * falls back to the parameter's own value. Credential reads decrypt with the first CredentialInfo
 * row, and credential writes encrypt with that same row. Writes change only the passed entity in
 * memory and return it, so the caller must save it. Plain reads refuse credential types, so
 * credentials come back only through the credential getter.
 */
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Abstractions.Services.Bll;
using GalmeRo.BusinessLogic.Validators;
using GalmeRo.Common.Exceptions.DataExceptions;
using GalmeRo.Common.Exceptions;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.Exceptions;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Services
{
    public class RpaParameterBaseService : IRpaParameterBaseService
    {
        private readonly IMasterDatabaseFactory _databaseFactory;
        private readonly ICredentialManager _credentialManager;

        public RpaParameterBaseService(IMasterDatabaseFactory databaseFactory, ICredentialManager credentialManager)
        {
            _databaseFactory = databaseFactory;
            _credentialManager = credentialManager;
        }

        /// <summary>
        /// Read path for non-credential parameters. A null parameter, which is what a failed lookup
        /// passes in, becomes ItemNotFoundException.
        /// </summary>
        public async Task<string?> GetValue(RpaParameter rpaParameter, long? agentId)
        {
            if (rpaParameter is null)
            {
                throw new ItemNotFoundException("Data not found");
            }

            // The type check runs before any query, so a credential parameter fails with
            // GetSecureDataException without touching the database.
            ThrowExceptionIfAuthCredentialOrSecureData(rpaParameter);

            return await GetValueFromDataAsync(rpaParameter, agentId);
        }

        public async Task<string?> GetCredential(RpaParameter rpaParameter, long? agentId)
        {
            if (rpaParameter is null)
            {
                throw new ItemNotFoundException("\"Data\" not found");
            }

            // Only the two credential types get past this check; Text, Integer and Flag parameters
            // are rejected with BusinessLogicException.
            if (rpaParameter.Type is not DataType.StandardCredential and not DataType.AuthCredential)
            {
                throw new BusinessLogicException("\"Data\" is not credential");
            }

            string? value = null;

            // Agent override: if agent 7 has an AgentParameter row for parameter 3 with Value "x",
            // then "x" is decrypted instead of the parameter's own value.
            if (agentId.HasValue)
            {
                var valueForAgent = await _databaseFactory.QuerySingleAsync<AgentParameter>(
                    agentsData => agentsData.FirstOrDefaultAsync(f => f.ParameterId == rpaParameter.Id && f.AgentId == agentId));
                value = valueForAgent?.Value;
            }

            // A missing override row, or a row whose Value is null, falls back to the parameter's
            // shared value.
            value ??= rpaParameter.Value;

            if (value == null)
            {
                throw new BusinessLogicException("\"Value\" is null");
            }

            // The key material is the first CredentialInfo row, and FirstAsync throws when that
            // table is empty.
            var credentialInfo = await _databaseFactory.QuerySingleAsync<CredentialInfo>(credential => credential.FirstAsync());

            return _credentialManager.DecryptData(value, credentialInfo);
        }

        /// <summary>
        /// Validates the value against the parameter's type and stores it in its normalized or
        /// encrypted form. It also applies an optional type change and an optional description.
        /// </summary>
        public async Task<RpaParameter> SetValueToDataAsync(
            RpaParameter rpaParameter,
            string? value,
            string? description = null,
            DataType? type = null)
        {
            if (rpaParameter is null)
            {
                throw new ItemNotFoundException("Data not found");
            }

            // A type change clears the old value, because that value was formatted or encrypted
            // for the old type. Passing the current type leaves the value alone.
            if (type != null && rpaParameter.Type != type)
            {
                rpaParameter.Type = type.Value;
                rpaParameter.Value = "";
            }

            if (rpaParameter.Type == DataType.Text)
            {
                // Text accepts null and stores it as an empty string.
                rpaParameter.Value = value ?? "";
            }
            else if (rpaParameter.Type == DataType.Integer)
            {
                // "42" is stored exactly as given, while "4.2" or null throws FormatException. The
                // caller's text is kept as sent, not reformatted.
                if (!int.TryParse(value, out _))
                {
                    throw new FormatException("\"Value\" must be integer");
                }

                rpaParameter.Value = value;
            }
            else if (rpaParameter.Type == DataType.Flag)
            {
                if (!bool.TryParse(value, out _))
                {
                    throw new FormatException("\"Value\" must be boolean");
                }

                // bool.TryParse ignores case, so "TRUE" is stored as "true". ToLower cannot meet
                // null here, because parsing null fails above.
                rpaParameter.Value = value.ToLower();
            }
            else if (rpaParameter.Type is DataType.StandardCredential or DataType.AuthCredential)
            {
                // Only AuthCredential values must pass the format validator; a StandardCredential
                // value is encrypted as whatever string it is.
                if (rpaParameter.Type is DataType.AuthCredential
                    && !AuthCredentialFormatValidator.IsValid(value, out var validationErrors))
                {
                    throw validationErrors.Any()
                        ? new ArgumentNullException(validationErrors[0])
                        : new FormatException("\"Value\" must be json");
                }

                var credentialInfo = await _databaseFactory.QuerySingleAsync<CredentialInfo>(credential => credential.FirstAsync());
                rpaParameter.Value = _credentialManager.EncryptData(value, credentialInfo);
            }

            // A null description keeps the existing one, while an empty string clears it.
            if (description != null)
            {
                rpaParameter.Description = description;
            }

            return rpaParameter;
        }

        private void ThrowExceptionIfAuthCredentialOrSecureData(RpaParameter rpaParameter)
        {
            if (rpaParameter.Type is DataType.StandardCredential or DataType.AuthCredential)
            {
                throw new GetSecureDataException("Get secure data in method for not secure data");
            }
        }

        /// <summary>
        /// Shared read logic: it resolves an agent override or the shared value, and decrypts only
        /// when the value is non-null and the type is a credential type.
        /// </summary>
        private async Task<string?> GetValueFromDataAsync(RpaParameter rpaParameter, long? agentId)
        {
            if (rpaParameter is null)
            {
                throw new ItemNotFoundException("Data not found");
            }

            string? value = null;

            if (agentId.HasValue)
            {
                var valueForAgent = await _databaseFactory.QuerySingleAsync<AgentParameter>(
                    agentsData => agentsData.FirstOrDefaultAsync(p => p.ParameterId == rpaParameter.Id && p.AgentId == agentId));
                value = valueForAgent?.Value;
            }

            value ??= rpaParameter.Value;

            if (value is not null && rpaParameter.Type is DataType.StandardCredential or DataType.AuthCredential)
            {
                var credentialInfo = await _databaseFactory
                    .QuerySingleAsync<CredentialInfo>(credential => credential.FirstAsync());

                return _credentialManager.DecryptData(value, credentialInfo);
            }

            return value;
        }
    }
}
