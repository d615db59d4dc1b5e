/*
 * Fetches the next Telegram bot message as JSON and returns it as a single text result. The stored
 * bot key is decrypted and a TelegramConnection is checked before any read. A TelegramClient then
 * asks that connection for the next message. A failed check or an empty answer raises
 * ActivityExecutionException.
 */
namespace GalmeRo.Workflows.Activities;

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Core.Data.Serializers;
using Core.Exceptions;

using Contracts.Extensions;
using Contracts.Models;
using Contracts.Models.Activitites;
using Contracts.Models.Parameters;
using Contracts.Models.Presentation;

using Infrastructure.Messengers;

using Common.Services.Abstractions;

public sealed class GetTgMessagesActivity(IEncryptionService encryptionService) : ActivityImplementation, IActivityImplementation
{

    ActivityBehaviors IActivityImplementation.Behavior => ActivityBehaviors.Regular;

    public override ActivityInterface ActivityInterface => new()
    {
        Parameters =
        [
            new ActivityParameter.SecureTextParameter("TgBotKey", IsRequired: true) { DisplayNameAsIs = false }
        ],
        Results =
        [
            new ActivityResult("MessageJson",ActivityDataTypes.Text)
        ]
    };

    /// <summary>
    /// Declares its own ports, including a left Failed port, and turns the error path on, instead
    /// of deriving from the default block interface.
    /// </summary>
    public override BlockInterface BlockInterface => new()
    {
        Ports =
        [
            new ActivityPort(ActivityPortAlignment.Left, PortOutcomes.Failed),
            new ActivityPort(ActivityPortAlignment.Bottom, PortOutcomes.InBottom),
            new ActivityPort(ActivityPortAlignment.Top, PortOutcomes.InTop),
            new ActivityPort(ActivityPortAlignment.Right, PortOutcomes.Out)
        ],
        HasErrorPath = true,
        PortComposition = Contracts.Models.Enums.PortCompositions.Conditional
    };

    public override async Task<List<ActivityResult>> HandleAsync(
            List<ActivityParameter> parameters,
            Dictionary<Guid, List<ActivityResult>> results,
            CancellationToken cancellationToken)
    {
        GetTgMessagesParameters parametersInput = new(encryptionService, parameters);

        string botKey = await parametersInput.GetTgBotKeyAsync();

        TelegramConnection telegramConnection = new(botKey);

        TelegramClient telegramClient = new();

        // Checking first means a wrong key fails with its own message rather than during the read.
        if (!await telegramConnection.CheckAsync())
        {
            throw new ActivityExecutionException("Cannot connect using given key");
        }

        string messageJson = await telegramClient.GetNextMessageTextJsonAsync(telegramConnection);

        // The JSON text is serialized once more by ActivityResultSerializer rather than stored
        // raw. An empty or null answer counts as a failure, not as an empty result list, and the
        // exception carries this activity's Id.
        if (!string.IsNullOrEmpty(messageJson))
            return
            [
                new ActivityResult("MessageJson", ActivityDataTypes.Text, ActivityResultSerializer.Serialize(messageJson)),
            ];
        else
            throw new ActivityExecutionException(Id, "Telegram Bot has no updates");
    }


    /// <summary>
    /// Holds the raw parameter list and decrypts the bot key only when asked.
    /// </summary>
    private class GetTgMessagesParameters
    {
        private readonly IEncryptionService _encryptionService;
        private readonly List<ActivityParameter> _parameters;

        public GetTgMessagesParameters(IEncryptionService encryptionService, List<ActivityParameter> parameters)
        {
            _parameters = parameters;
            _encryptionService = encryptionService;
        }

        public async Task<string> GetTgBotKeyAsync()
        {
            var encryptedKey = _parameters.GetRequiredParameter<ActivityParameter.SecureTextParameter>("TgBotKey").Value;

            // A null stored value throws before decryption; an empty string is passed on to
            // DecryptValue.
            return await _encryptionService.DecryptValue(encryptedKey ?? throw new ActivityExecutionException("TgBotKey is null or empty"));
        }
    }
}
