/*
 * Waits until a mail account yields a message that passes the workflow's email filters, then
 * returns the message's subject, body, senders, receivers and copy recipients as five text
 * results. HandleAsync wraps the raw parameter list in a nested reader, which resolves each value
 * on access and fills in defaults. It then polls the email monitoring service, sleeping
 * RequestPeriod seconds after each empty reply, until a message arrives or cancellation is
 * requested. A cancelled wait ends with an empty result list instead of the five outputs.
 */
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Workflows.Contracts.Extensions;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Activitites;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Core.Exceptions;

namespace GalmeRo.Workflows.Activities
{
    public sealed class EmailMonitoringActivity : ActivityImplementation, IActivityImplementation
    {
        private readonly IEmailMonitoringService _emailMonitoringService;

        public EmailMonitoringActivity(
            IEmailMonitoringService emailMonitoringService)
        {
            _emailMonitoringService = emailMonitoringService;
        }

        ActivityBehaviors IActivityImplementation.Behavior => ActivityBehaviors.Regular;

        /// <summary>
        /// A new definition is built on each get; the result names here are the same strings
        /// HandleAsync fills in, so a rename must be made in both places.
        /// </summary>
        public override ActivityInterface ActivityInterface => new()
        {
            Parameters =
            [
                new ActivityParameter.SelectorParameter<SelectorData.LongData>("RecipientMailAccountId", true, ParameterSourceTypes.MailAccount, false) { DisplayOnBlock = true },
                new ActivityParameter.SelectorParameter<SelectorData.StringData>("MailFolder", false, ParameterSourceTypes.PostServerFolders,true) { DisplayNameAsIs = true, DisplayOnBlock = true },
                new ActivityParameter.PlainNumberParameter("Period", false, 0, 1440){ DefaultValue = 60 },
                new ActivityParameter.PlainNumberParameter("RequestPeriod", false, 5, 86400) { DefaultValue = 30, DisplayOnBlock = true },
                new ActivityParameter.BooleanParameter("MarkAsRead", false),
            ],
            Results =
            [
                new ActivityResult("Subject", ActivityDataTypes.Text),
                new ActivityResult("MessageBody", ActivityDataTypes.Text),
                new ActivityResult("Senders", ActivityDataTypes.Text),
                new ActivityResult("Receivers", ActivityDataTypes.Text),
                new ActivityResult("CopiedTo", ActivityDataTypes.Text),
            ]
        };

        /// <summary>
        /// Without an error path, any exception from polling or parameter reading propagates out of
        /// HandleAsync instead of being routed to another block.
        /// </summary>
        public override BlockInterface BlockInterface => ActivityImplementation.DefaultBlockInterface with
        {
            HasErrorPath = false,
            PortComposition = Contracts.Models.Enums.PortCompositions.Regular
        };

        public override async Task<List<ActivityResult>> HandleAsync(
            List<ActivityParameter> parameters,
            Dictionary<Guid, List<ActivityResult>> results,
            CancellationToken cancellationToken
            )
        {

            // Nothing is read yet; each property is resolved when the call below evaluates its
            // arguments, so a missing mail account throws before any polling starts.
            EmailMonitoringParameters p = new(parameters);

            var result = await RunEmailMonitorAsync(p.RecipientMailAccountId, p.MailFolder, p.MarkAsRead, p.Period, p.RequestPeriod, p.FilterParameters, cancellationToken);

            // A null message only comes from cancellation, which yields no results rather than
            // empty text values.
            return result == null ? [] : [
                    new ActivityResult("Subject", ActivityDataTypes.Text, result.Subject),
                new ActivityResult("MessageBody", ActivityDataTypes.Text, result.MessageBody),
                new ActivityResult("Senders", ActivityDataTypes.Text, result.Senders),
                new ActivityResult("Receivers", ActivityDataTypes.Text, result.Receivers),
                new ActivityResult("CopiedTo", ActivityDataTypes.Text, result.CopiedTo),];
        }

        /// <summary>
        /// Although the return type is non-nullable, the continuation returns null on cancellation,
        /// and HandleAsync checks for that.
        /// </summary>
        private async Task<Common.SerializationTypes.EmailMessageData> RunEmailMonitorAsync(long mailAccountId, string? mailFolder, bool markAsRead, int period, int requestPeriod, List<Common.SerializationTypes.EmailMonitoringFilterParameter> filterParameters, CancellationToken cancellationToken)
        {
            return await Task.Run(async () =>
            {
                Common.SerializationTypes.EmailMessageData? message = null;
                // Cancellation is checked before each request, so a token already cancelled on
                // entry returns null without calling the service.
                while (message == null && !cancellationToken.IsCancellationRequested)
                {
                    // Period is passed through unchanged; how it restricts which messages count is
                    // decided by the service.
                    message = await _emailMonitoringService.GetEmailMessageAsync(mailAccountId, mailFolder, markAsRead, period, filterParameters, cancellationToken);
                    if (message == null)
                    {
                        // RequestPeriod is in seconds, so 30 becomes a 30000 ms delay; passing the
                        // token lets a cancel end the wait early.
                        await Task.Delay((int)TimeSpan.FromSeconds(requestPeriod).TotalMilliseconds, cancellationToken);
                    }
                }

                return message;
            }).ContinueWith(t =>
            {
                // Rethrows the AggregateException from the polling task. A cancelled delay leaves
                // the task cancelled rather than faulted, so null is returned as for a cancel seen
                // at the loop top.
                if (t.IsFaulted)
                    throw t.Exception!;
                if (t.IsCanceled)
                    return null!;
                // Reached only on success, where the loop ended with a message or with a cancel
                // seen at the top, which leaves Result null.
                return t.Result!;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Each property re-reads the parameter list on every access, so no value is cached between
        /// reads.
        /// </summary>
        private class EmailMonitoringParameters
        {
            private const int DEFAULT_REQUEST_PERIOD_SEC = 30;

            private readonly List<ActivityParameter> _parameters;

            public EmailMonitoringParameters(List<ActivityParameter> parameters)
            {
                _parameters = parameters;
            }

            /// <summary>
            /// Both a missing selected item and a null id raise ActivityExecutionException, which
            /// stops the activity before polling.
            /// </summary>
            public long RecipientMailAccountId => _parameters.GetRequiredParameter<ActivityParameter.SelectorParameter<SelectorData.LongData>>("RecipientMailAccountId").Value?.Value ?? throw new ActivityExecutionException("Recipient MailAccount is null");

            public string? MailFolder => _parameters.GetParameter<ActivityParameter.SelectorParameter<SelectorData.StringData>>("MailFolder")?.Value?.Value;

            /// <summary>
            /// An absent or valueless Period falls back to 60, matching the declared default.
            /// </summary>
            public int Period => _parameters.GetParameter<ActivityParameter.PlainNumberParameter>("Period")?.Value ?? 60;

            public bool MarkAsRead => _parameters.GetParameter<ActivityParameter.BooleanParameter>("MarkAsRead")?.Value ?? false;

            public List<Common.SerializationTypes.EmailMonitoringFilterParameter> FilterParameters => CollectFilterParams();



            /// <summary>
            /// A missing or non-positive value becomes 30 seconds, so the polling loop never spins
            /// with a zero delay; for example 0 gives 30 and 45 stays 45.
            /// </summary>
            public int RequestPeriod
            {
                get
                {
                    int period = _parameters.GetParameter<ActivityParameter.PlainNumberParameter>("RequestPeriod")?.Value ?? DEFAULT_REQUEST_PERIOD_SEC;
                    if (period <= 0)
                    {
                        return DEFAULT_REQUEST_PERIOD_SEC;
                    }

                    return period;
                }
            }

            /// <summary>
            /// Filters are not declared in ActivityInterface; they are picked from the list by
            /// source type, and each one with that source type must be an EmailFilterParameter or
            /// the cast throws InvalidCastException. FilterName takes the text form of FilterField.
            /// </summary>
            private List<Common.SerializationTypes.EmailMonitoringFilterParameter> CollectFilterParams()
            {
                return _parameters.Where(x => x.ValueSourceType == ParameterSourceTypes.EmailFilter)
                 .Cast<ActivityParameter.EmailFilterParameter>()
                 .Select(x => new Common.SerializationTypes.EmailMonitoringFilterParameter
                 {
                     FilterName = x.FilterField.ToString(),
                     FilterValue = x.ComparisonValue,
                 })
                .ToList();
            }
        }
    }
}
