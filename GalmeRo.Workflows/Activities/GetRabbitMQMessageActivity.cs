/*
 * Pulls one message from a RabbitMQ queue by polling, holding the workflow step until a message
 * arrives or the run is cancelled. HandleAsync builds a parameter reader over the activity and
 * workflow inputs. It resolves tags in the connection fields and decrypts the password to build a
 * ConnectionFactory. It then hands that factory to a polling loop that reconnects on a fixed
 * interval. A fetched message becomes three text results: UTF-8 body, serialized headers and
 * serialized properties, while cancellation before any message yields an empty result list rather
 * than an error.
 */
namespace GalmeRo.Workflows.Activities;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Core.Data.Serializers;
using Core.Exceptions;

using Contracts.Extensions;
using Contracts.Models.Activitites;
using Contracts.Models.Parameters;
using Contracts.Models.Presentation;

using Common.Services.Abstractions;

using RabbitMQ.Client;

using Services.Contracts;

using GalmeRo.Workflows.Contracts.Models;

public sealed class GetRabbitMQMessageActivity(
        ITagService tagService,
        IEncryptionService encryptionService)
        : ActivityImplementation, IActivityImplementation
{
    /// <summary>
    /// Seconds slept between two empty polls of the queue.
    /// </summary>
    private const int LOOP_WAITING_TIME_SEC = 30;
    /// <summary>
    /// Accumulated wait, in seconds, after which the connection and channel are dropped and
    /// reopened; with 30-second polls this is 30 empty polls per connection.
    /// </summary>
    private const int TIME_BEFORE_REFRESH_CHANEL_SEC = 900;

    ActivityBehaviors IActivityImplementation.Behavior => ActivityBehaviors.Regular;

    public override ActivityInterface ActivityInterface => new()
    {
        Parameters =
        [
            new ActivityParameter.AdvancedTextParameter("HostName", false) { DisplayOnBlock = true, DisplayNameAsIs = false },
            new ActivityParameter.AdvancedTextParameter("Port", false) { DisplayNameAsIs = false },
            new ActivityParameter.AdvancedTextParameter("UserName", false) { DisplayNameAsIs = false },
            new ActivityParameter.SecureTextParameter("Password", false),
            new ActivityParameter.AdvancedTextParameter("VirtualHost", false) { DisplayNameAsIs = false },
            new ActivityParameter.AdvancedTextParameter("QueueName", false) { DisplayOnBlock = true, DisplayNameAsIs = false },
            new ActivityParameter.BooleanParameter("UseSsl", false) { DisplayNameAsIs = false },
            new ActivityParameter.BooleanParameter("DisableCertificateCheck", false) { DisplayNameAsIs = false }
        ],
        Results =
        [
            new ActivityResult("Value",ActivityDataTypes.Text),
            new ActivityResult("Headers",ActivityDataTypes.Text),
            new ActivityResult("Properties",ActivityDataTypes.Text)
        ]
    };

    public override BlockInterface BlockInterface => DefaultBlockInterface with
    {
        HasErrorPath = false,
        PortComposition = Contracts.Models.Enums.PortCompositions.Regular
    };

    /// <summary>
    /// Queue name and connection settings are resolved before polling, so invalid settings fail
    /// with ActivityExecutionException before any connection attempt. When polling ends without a
    /// message, the returned list is empty instead of holding the three declared results.
    /// </summary>
    public override async Task<List<ActivityResult>> HandleAsync(
            List<ActivityParameter> parameters,
            Dictionary<Guid, List<ActivityResult>> results,
            CancellationToken cancellationToken)
    {
        GetRabbitMQMessageParameters parametersInput =
                new (tagService, encryptionService, parameters, WorkflowContext.ListParameters(), results);

        string queueName = await parametersInput.GetQueueNameAsync();

        var connectionFactory = await CreateConnectionFactoryAsync(parametersInput);

        BasicGetResult? message = await RunRabbitMqMonitorAsync(connectionFactory, queueName, cancellationToken);

        return message is not null
                ?
                [
                    new ActivityResult("Value",ActivityDataTypes.Text,GetMessageBody(message)),
                    new ActivityResult("Headers",ActivityDataTypes.Text,SerializeMessageHeaders(message)),
                    new ActivityResult("Properties",ActivityDataTypes.Text,SerializeMessageProperties(message))
                ]
                :
                [];
    }

    /// <summary>
    /// Runs the poll loop on the thread pool: the outer loop opens a fresh connection and channel,
    /// and the inner loop polls until a message, cancellation or the refresh limit. For example,
    /// with an empty queue waitingTime goes 0, 30, ..., 900 over 30 polls, then the inner loop
    /// breaks, both are closed and a new connection is made.
    /// </summary>
    private static async Task<BasicGetResult?> RunRabbitMqMonitorAsync(
            ConnectionFactory factory,
            string queueName,
            CancellationToken cancellationToken)
    {
        return await Task.Run<BasicGetResult?>(async () =>
        {
            BasicGetResult? data = null;

            while (data is null && !cancellationToken.IsCancellationRequested)
            {
                // Disposal at the end of each outer iteration follows the explicit Close calls in
                // the finally block.
                using var connection = factory.CreateConnection();
                using var channel = connection.CreateModel();
                // Reset per connection so each new channel gets the full refresh window.
                int waitingTime = 0;

                try
                {
                    while (data is null && !cancellationToken.IsCancellationRequested)
                    {
                        if (waitingTime >= TIME_BEFORE_REFRESH_CHANEL_SEC)
                            break;

                        // Auto-acknowledge is on, so the message leaves the queue as soon as it is
                        // fetched; a failure later in this activity does not put it back.
                        data = channel.BasicGet(queueName, true);

                        if (data is null)
                        {
                            waitingTime += LOOP_WAITING_TIME_SEC;
                            // Cancelling during this delay throws OperationCanceledException,
                            // which ends the async lambda as cancelled rather than faulted; the
                            // continuation below maps that to null.
                            await Task.Delay(TimeSpan.FromSeconds(LOOP_WAITING_TIME_SEC), cancellationToken);
                        }
                    }

                }
                finally
                {
                    channel?.Close();
                    connection.Close();
                }
            }

            return data;
        }).ContinueWith(task =>
        {
            // A fault, such as a failure inside CreateConnection, is rethrown as the task's
            // AggregateException, so awaiting callers see that wrapper rather than the inner
            // exception.
            if (task.IsFaulted)
                throw task.Exception!;

            // Cancellation is not treated as an error: it becomes a null message, which
            // HandleAsync turns into an empty result list.
            if (task.IsCanceled)
                return null;

            return task.Result;
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Each setting goes through the parameter reader, so tags are replaced and the password
    /// decrypted before validation.
    /// </summary>
    private static async Task<ConnectionFactory> CreateConnectionFactoryAsync(GetRabbitMQMessageParameters parameters)
    {
        ConnectionFactory factory = new()
        {
            HostName = await parameters.GetHostNameAsync(),
            Port = await parameters.GetPortAsync(),
            UserName = await parameters.GeUserNameAsync(),
            Password = await parameters.GetPasswordAsync(),
            VirtualHost = await parameters.GetVirtualHostAsync(),
        };

        // Port is 0 only if the resolved text parses to 0, since empty or unparseable text already
        // falls back to 5672. VirtualHost is not checked here.
        if (string.IsNullOrEmpty(factory.HostName) ||
            factory.Port == 0 ||
            string.IsNullOrEmpty(factory.UserName) ||
            string.IsNullOrEmpty(factory.Password))
        {
            throw new ActivityExecutionException("Invalid RabbitMQ client parameters defined");
        }

        // TLS settings are applied only when the UseSsl flag is true; a missing flag counts as
        // false.
        if (parameters.UseSsl is true)
        {
            factory.Ssl = new SslOption
            {
                Enabled = true
            };

            if (parameters.DisableCertificateCheck is true)
            {
                // Marks a missing certificate, a name mismatch and chain errors as acceptable, so
                // the TLS handshake does not fail on them.
                factory.Ssl.AcceptablePolicyErrors = System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable |
                                                     System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch |
                                                     System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors;
            }

        }


        return factory;
    }

    /// <summary>
    /// Copies a fixed set of basic properties into a string map; numeric and boolean ones go
    /// through ToString, ReplyToAddress becomes an empty string when absent, and other string
    /// properties are passed as they are.
    /// </summary>
    private static string SerializeMessageProperties(BasicGetResult message)
    {
        Dictionary<string, string> data = new()
        {
            ["Type"] = message.BasicProperties.Type,
            ["MessageId"] = message.BasicProperties.MessageId,
            ["Persistent"] = message.BasicProperties.Persistent.ToString(),
            ["Expiration"] = message.BasicProperties.Expiration,
            ["AppId"] = message.BasicProperties.AppId,
            ["ClusterId"] = message.BasicProperties.ClusterId,
            ["ContentEncoding"] = message.BasicProperties.ContentEncoding,
            ["ContentType"] = message.BasicProperties.ContentType,
            ["CorrelationId"] = message.BasicProperties.CorrelationId,
            ["DeliveryMode"] = message.BasicProperties.DeliveryMode.ToString(),
            ["Priority"] = message.BasicProperties.Priority.ToString(),
            ["ProtocolClassId"] = message.BasicProperties.ProtocolClassId.ToString(),
            ["ProtocolClassName"] = message.BasicProperties.ProtocolClassName,
            ["ReplyTo"] = message.BasicProperties.ReplyTo,
            ["ReplyToAddress"] = message.BasicProperties.ReplyToAddress?.ToString() ?? string.Empty,
            ["UserId"] = message.BasicProperties.UserId
        };

        return ActivityResultSerializer.Serialize(data);
    }

    private static string SerializeMessageHeaders(BasicGetResult message)
    {
        // Headers with null values are dropped, and a message without a header table yields an
        // empty map, so the Headers result is a serialized map in both cases.
        Dictionary<string, object> headers = message.BasicProperties.Headers?.Where(x => x.Value != null).ToDictionary(k => k.Key, v => v.Value) ?? [];

        return ActivityResultSerializer.Serialize(headers);
    }

    /// <summary>
    /// Decodes the whole body as UTF-8.
    /// </summary>
    private static string GetMessageBody(BasicGetResult message)
        => System.Text.Encoding.UTF8.GetString(message.Body.ToArray());



    /// <summary>
    /// Reads raw parameter text once at construction; tag replacement and decryption run on each
    /// getter call, so they use results and workflow parameters as they stand at that moment.
    /// Absent text parameters become empty strings.
    /// </summary>
    private sealed class GetRabbitMQMessageParameters
    {
        private readonly ITagService _tagService;
        private readonly IEncryptionService _encryptionService;
        private readonly List<ActivityParameter> _activityParameters;
        private readonly List<ActivityParameter> _workflowParameters;
        private readonly Dictionary<Guid, List<ActivityResult>> _currentActivityResults;
        private readonly string _hostName;
        private readonly string _port;
        private readonly string _userName;
        private readonly string _password;
        private readonly string _virtualHost;
        private readonly string _queueName;

        public GetRabbitMQMessageParameters(
                ITagService tagService,
                IEncryptionService encryptionService,
                List<ActivityParameter> activityParameters,
                List<ActivityParameter> workflowParameters,
                Dictionary<Guid, List<ActivityResult>> currentActivityResults)
        {
            _tagService = tagService;
            _encryptionService = encryptionService;
            _activityParameters = activityParameters;
            _workflowParameters = workflowParameters;
            _currentActivityResults = currentActivityResults;

            _hostName = _activityParameters.GetParameter<ActivityParameter.AdvancedTextParameter>("HostName")?.Value ?? string.Empty;
            _port = _activityParameters.GetParameter<ActivityParameter.AdvancedTextParameter>("Port")?.Value ?? string.Empty;
            _userName = _activityParameters.GetParameter<ActivityParameter.AdvancedTextParameter>("UserName")?.Value ?? string.Empty;
            _password = _activityParameters.GetParameter<ActivityParameter.SecureTextParameter>("Password")?.Value ?? string.Empty;
            _virtualHost = _activityParameters.GetParameter<ActivityParameter.AdvancedTextParameter>("VirtualHost")?.Value ?? string.Empty;
            _queueName = _activityParameters.GetParameter<ActivityParameter.AdvancedTextParameter>("QueueName")?.Value ?? string.Empty;
        }

        /// <summary>
        /// Read on every access rather than cached; false when the parameter is missing or its
        /// value is null.
        /// </summary>
        public bool UseSsl => _activityParameters.GetParameter<ActivityParameter.BooleanParameter>("UseSsl")?.Value ?? false;

        public bool DisableCertificateCheck => _activityParameters.GetParameter<ActivityParameter.BooleanParameter>("DisableCertificateCheck")?.Value ?? false;

        public async Task<string> GetHostNameAsync()
            => await _tagService.ReplaceTagsInTextAsync( _hostName, _currentActivityResults, _workflowParameters, true);

        public async Task<int> GetPortAsync()
        {
            string? port = await _tagService.ReplaceTagsInTextAsync( _port, _currentActivityResults, _workflowParameters, true);

            // Falls back to 5672 when the resolved text is empty or not an integer, e.g. "abc"
            // gives 5672 and "5671" gives 5671.
            return int.TryParse(port, out int result) ? result : 5672;
        }

        public async Task<string> GeUserNameAsync()
            => await _tagService.ReplaceTagsInTextAsync( _userName, _currentActivityResults, _workflowParameters, true);

        /// <summary>
        /// The password skips tag replacement and is only decrypted.
        /// </summary>
        public async Task<string> GetPasswordAsync()
            => await _encryptionService.DecryptValue(_password);

        public async Task<string> GetVirtualHostAsync()
            => await _tagService.ReplaceTagsInTextAsync( _virtualHost, _currentActivityResults, _workflowParameters, true);

        public async Task<string> GetQueueNameAsync()
            => await _tagService.ReplaceTagsInTextAsync( _queueName, _currentActivityResults, _workflowParameters, true);
    }
}
