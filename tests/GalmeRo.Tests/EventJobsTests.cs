/*
 * Exercises event handling against the shared master fixture: custom event types and subscriptions
 * are created through services or inserted as rows, events are published on the bus or fed in by a
 * RabbitMQ consumer and an IMAP listener, and the outcome is read back from event logs, handler
 * logs, data queue items and the HTTP requests caught by a local WebhookListener. Every test tags
 * its names with a fresh GUID fragment, so tests that share the fixture's database find only their
 * own rows through search terms. Webhook subscriptions carry the listener's URL in
 * HandlerConfiguration, so the order and bodies of received requests show which handlers ran and
 * with what data.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using GalmeRo.BusinessLogic.Abstractions.Models.DataQueueItems;
using GalmeRo.BusinessLogic.Abstractions.Models.DataQueues;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Abstractions.Services.EventHandling;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels.Lists;
using GalmeRo.EventHandling.Abstractions.Enums;
using GalmeRo.EventHandling.Abstractions.Models;
using GalmeRo.EventHandling.Abstractions.Services;
using GalmeRo.EventHandling.Core.Data.Models;
using GalmeRo.EventHandling.ExternalSources.Email;
using GalmeRo.EventHandling.ExternalSources.RabbitMQ;
using GalmeRo.EventHandling.Services;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Schemas;
using GalmeRo.Workflows.Services.Contracts;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using MimeKit;
using RabbitMQ.Client;

namespace GalmeRo.Tests;

[Collection(nameof(MasterCollection))]
public class EventJobsTests(MasterFixture master)
{
    /// <summary>
    /// JSON Schema that requires a numeric "amount": {"amount":1} passes it and {"amount":"a lot"}
    /// fails it, which the schema test relies on.
    /// </summary>
    private const string AmountSchema =
        """{"type":"object","properties":{"amount":{"type":"number"}},"required":["amount"]}""";

    [Fact]
    public async Task J31_Event_types_and_subscriptions_are_stored_listed_and_registered_at_the_start()
    {
        using var scope = master.Services.CreateScope();
        var provider = scope.ServiceProvider;
        var types = provider.GetRequiredService<ICustomEventTypeService>();
        var registry = provider.GetRequiredService<IEventTypeRegistry>();
        // The first eight hex digits of a new GUID; the SearchTerm filters below match on them, so
        // Single and Contains see only this run's rows while other tests write to the same
        // database.
        var tag = Guid.NewGuid().ToString("N")[..8];

        var created = await types.CreateAsync(new CustomEventTypeModelNew { Name = $"j31.created.{tag}", DisplayName = "Created", DataSchema = AmountSchema });
        // Created inactive: the asserts that follow show that the registry still knows it by id,
        // while GetAllActiveAsync and the IsActive "false" fast filter treat it as archived.
        var archived = await types.CreateAsync(new CustomEventTypeModelNew { Name = $"j31.archived.{tag}", DataSchema = AmountSchema, IsActive = false });
        Assert.Equal(created.Id, registry.GetCustomEventType($"j31.created.{tag}")!.Id);
        Assert.True(registry.IsRegistered(archived.Id));
        Assert.Equal(created.Id, (await types.GetByNameAsync($"j31.created.{tag}"))!.Id);
        var active = (await types.GetAllActiveAsync()).Select(t => t.Id).ToList();
        Assert.Contains(created.Id, active);
        Assert.DoesNotContain(archived.Id, active);
        var listed = await provider.GetRequiredService<ICustomEventTypeListService>().ListAsync(
            new EventTypeListFilter { SearchTerm = tag, FastFilters = [new FastFilterItem(FilterElements.IsActive, "false")] }, [], 0, 10);
        Assert.Equal(archived.Id, Assert.Single(listed.Items).Id);

        // A subscription binds a data queue's state to starting a workflow; both must exist.
        var queueId = await provider.GetRequiredService<IDataQueueListService>().AddAsync(new DataQueueModelCreate { Name = $"j31-{tag}", UniqueStatuses = "" });
        var workflowId = await provider.GetRequiredService<IWorkflowSchemaService>().CreateAsync(
            new WorkflowSchemaModelCreate { Name = $"j31-{tag}", ActivitySequence = new ActivitySequenceModel() });
        var subscriptions = provider.GetRequiredService<IEventSubscriptionService>();
        // A local factory whose subscriptions differ only in the workflow id, so the valid and the
        // invalid create calls send otherwise identical models.
        EventSubscriptionModelNew NewSubscription(long actionId) => new()
        {
            Name = $"j31-{tag}-{actionId}", InternalEventMessageName = "DataQueueStateChangedMessage",
            ObservableEntityId = queueId.ToString(), ObservableEntityStatus = (int)DataQueueStatus.Failed,
            HandlerType = EventHandlerTypes.StartWorkflow, ActionEntityId = actionId.ToString(), Priority = 3, IsActive = true
        };
        var subscription = await subscriptions.CreateAsync(NewSubscription(workflowId));
        // An id of workflowId + 1000 is expected to have no workflow schema behind it; creation
        // throws ArgumentException and the message names that id.
        var missing = await Assert.ThrowsAsync<ArgumentException>(() => subscriptions.CreateAsync(NewSubscription(workflowId + 1000)));
        Assert.Contains((workflowId + 1000).ToString(), missing.Message);

        var subscriptionList = provider.GetRequiredService<IEventSubscriptionListService>();
        // After disabling through the list service, the list row reports IsActive false and gives
        // the observed status and handler type as names ("Failed", "StartWorkflow") rather than
        // numbers.
        await subscriptionList.SetStatusAsync(subscription.Id, false);
        var item = Assert.Single((await subscriptionList.ListAsync(new EventSubscriptionListFilter { SearchTerm = tag }, [], 0, 10)).Items);
        Assert.Equal((subscription.Id, "Failed", "StartWorkflow", workflowId.ToString(), false),
            (item.Id, item.ObservableEntityStatusName, item.HandlerType, item.HandlerEntityId, item.IsActive));

        // At the start the registry is filled from the stored active types, whoever wrote them.
        var stored = new CustomEventType { Name = $"j31.stored.{tag}", DataSchema = AmountSchema, IsActive = true };
        // Inserted straight through the database factory rather than ICustomEventTypeService, so
        // the registry does not know the type until the initializer runs again.
        await provider.GetRequiredService<IMasterDatabaseFactory>().RunInTransactionAsync(async db =>
        {
            db.Insert(stored);
            await db.CommitAsync();
        });
        Assert.False(registry.IsRegistered(stored.Id));
        // Running the registered EventTypeInitializer's StartAsync again reloads the registry from
        // the stored active types; the built-in "WorkItemCompleted" stays registered alongside
        // them.
        await master.Services.GetServices<IHostedService>().OfType<EventTypeInitializer>().Single().StartAsync(default);
        Assert.Equal(stored.Id, registry.GetCustomEventType($"j31.stored.{tag}")!.Id);
        Assert.True(registry.IsRegistered("WorkItemCompleted"));

        // An event with no subscription is logged as processed and listed under its type.
        await provider.GetRequiredService<IEventBus>().PublishCustomEventAsync(created.Id, """{"amount":1}""");
        // The EventType fast filter takes the type id as a string; Single holds because the type
        // was created in this test and only one event was published to it.
        var log = Assert.Single((await provider.GetRequiredService<IEventLogListService>().ListAsync(
            new EventLogListFilter { FastFilters = [new FastFilterItem(FilterElements.EventType, created.Id.ToString())] }, [], 0, 10)).Items);
        // EventType shows the type's display name ("Created"), not its Name.
        Assert.Equal(("Created", "Processed", false), (log.EventType, log.Status, log.HasError));
    }

    [Fact]
    public async Task J32_A_published_event_runs_its_handlers_by_priority_chains_events_and_internal_state_changes()
    {
        using var scope = master.Services.CreateScope();
        var provider = scope.ServiceProvider;
        // Each test gets its own listener on its own port, closed when the test ends.
        using var hooks = new WebhookListener();
        var tag = Guid.NewGuid().ToString("N")[..8];
        var types = provider.GetRequiredService<ICustomEventTypeService>();
        var paid = await types.CreateAsync(new CustomEventTypeModelNew { Name = $"j32.paid.{tag}", DataSchema = AmountSchema });
        var audit = await types.CreateAsync(new CustomEventTypeModelNew { Name = $"j32.audit.{tag}", DataSchema = """{"type":"object"}""" });
        var queueId = await provider.GetRequiredService<IDataQueueListService>().AddAsync(new DataQueueModelCreate { Name = $"j32-{tag}", UniqueStatuses = "" });

        // The subscription service takes only workflow and work handlers, so these rows are stored directly.
        EventSubscription Subscription(long? typeId, EventHandlerTypes handler, int priority, object config) => new()
        {
            Name = $"j32-{tag}-{handler}-{priority}", CustomEventTypeId = typeId, HandlerType = handler, Priority = priority,
            HandlerConfiguration = JsonSerializer.Serialize(config), ActionEntityId = queueId.ToString(), IsActive = true
        };
        // This row has no custom event type: it observes DataQueueStateChangedMessage for this
        // queue reaching Added, so it fires when the AddToQueue handler below puts an item into
        // the queue.
        var onQueue = Subscription(null, EventHandlerTypes.WebhookCall, 0, new { url = hooks.Url + "queue" });
        onQueue.InternalEventMessageName = "DataQueueStateChangedMessage";
        onQueue.ObservableEntityId = queueId.ToString();
        onQueue.ObservableEntityStatus = (int)DataQueueStatus.Added;
        await provider.GetRequiredService<IMasterDatabaseFactory>().RunInTransactionAsync(async db =>
        {
            // Four handlers on the paid type with priorities 30, 20, 10 and 0: a webhook to /paid,
            // an emit of the audit event, an add to the queue, and a webhook configured with a
            // method but no url, which is expected to fail with "URL is required" and mark the
            // paid event Failed while the others still succeed.
            db.InsertRange([
                Subscription(paid.Id, EventHandlerTypes.AddToQueue, 10, new { }),
                Subscription(paid.Id, EventHandlerTypes.WebhookCall, 30, new { url = hooks.Url + "paid" }),
                Subscription(paid.Id, EventHandlerTypes.WebhookCall, 0, new { method = "POST" }),
                Subscription(paid.Id, EventHandlerTypes.CustomEventEmit, 20, new { customEventTypeId = audit.Id, useSourceEventData = true }),
                Subscription(audit.Id, EventHandlerTypes.WebhookCall, 0, new { url = hooks.Url + "audit" }),
                onQueue
            ]);
            await db.CommitAsync();
        });
        var bus = provider.GetRequiredService<IEventBus>();
        // The internal subscription was inserted directly, so the bus refreshes its internal
        // subscriptions before the publish that should trigger it.
        await bus.RefreshInternalSubscriptionsAsync();

        // The third argument is the event's metadata dictionary.
        await bus.PublishCustomEventAsync(paid.Id, """{"amount":12.5}""", new() { ["source"] = "test" });

        // Highest priority first: the webhook, the chained audit event, then the queue item whose state change fires the internal subscription.
        Assert.Equal(["/paid", "/audit", "/queue"], hooks.Calls.Select(c => c.Path));
        // Calls is a ConcurrentQueue filled in arrival order, so First, ElementAt(1) and Last are
        // the /paid, /audit and /queue requests.
        var paidCall = JsonDocument.Parse(hooks.Calls.First().Body).RootElement;
        var auditCall = JsonDocument.Parse(hooks.Calls.ElementAt(1).Body).RootElement;
        var queueCall = JsonDocument.Parse(hooks.Calls.Last().Body).RootElement;
        // The paid event's log id, used both to check the audit event's sourceEventId and to fetch
        // the handler logs.
        var paidLogId = paidCall.GetProperty("EventLogId").GetInt64();
        Assert.Equal(12.5, JsonDocument.Parse(paidCall.GetProperty("EventData").GetString()!).RootElement.GetProperty("amount").GetDouble());
        // With useSourceEventData true the chained audit event carries the paid event's data
        // string unchanged.
        Assert.Equal(paidCall.GetProperty("EventData").GetString(), auditCall.GetProperty("EventData").GetString());
        Assert.Equal(paidLogId, JsonDocument.Parse(auditCall.GetProperty("Metadata").GetString()!).RootElement.GetProperty("sourceEventId").GetInt64());
        Assert.Equal("DataQueueStateChangedMessage", queueCall.GetProperty("InternalEventMessageName").GetString());

        var handlerLogs = await provider.GetRequiredService<IEventHandlerLogService>().GetByEventLogIdAsync(paidLogId);
        // Subscription names end in "-{priority}", and neither the hex tag nor the handler name
        // contains '-', so the last part after splitting is the priority; the logs come back
        // highest priority first.
        Assert.Equal([30, 20, 10, 0], handlerLogs.Select(l => int.Parse(l.EventSubscriptionName.Split('-').Last())));
        Assert.Equal([HandlerExecutionStatus.Success, HandlerExecutionStatus.Success, HandlerExecutionStatus.Success, HandlerExecutionStatus.Failed],
            handlerLogs.Select(l => l.Status));
        Assert.Contains("URL is required", handlerLogs.Last().Error);
        var paidLog = await provider.GetRequiredService<IEventLogService>().GetByIdAsync(paidLogId);
        Assert.Equal(EventStatus.Failed, paidLog.Status);
        // QueryAsync shapes a query over DataQueueItem rows and returns the data of this queue's
        // items.
        var queued = await provider.GetRequiredService<IMasterDatabaseFactory>().QueryAsync<DataQueueItem, List<string?>>(
            q => q.Where(i => i.DataQueueId == queueId).Select(i => i.Data).ToListAsync());
        // The AddToQueue handler stored the paid event's payload verbatim as the item's data.
        Assert.Equal(["""{"amount":12.5}"""], queued);

        // A state change of another status is not observed.
        await provider.GetRequiredService<GalmeRo.EventHandling.Abstractions.Services.Internal.InternalEventObservable<GalmeRo.EventHandling.Abstractions.Models.Messages.DataQueueStateChangedMessage>>()
            .PublishAsync(new(queueId, DataQueueStatus.Completed, 1, "", null));
        // A Completed state change published directly to the observable does not match the
        // subscription's Added status, so no fourth webhook request arrives.
        Assert.Equal(3, hooks.Calls.Count);
    }

    [Fact]
    public async Task A_subscription_made_through_the_service_starts_its_workflow_when_its_data_queue_gets_an_item()
    {
        using var scope = master.Services.CreateScope();
        var provider = scope.ServiceProvider;
        var tag = Guid.NewGuid().ToString("N")[..8];
        var queueId = await provider.GetRequiredService<IDataQueueListService>().AddAsync(new DataQueueModelCreate { Name = $"wf-{tag}", UniqueStatuses = "" });
        var workflowId = await provider.GetRequiredService<IWorkflowSchemaService>().CreateAsync(
            new WorkflowSchemaModelCreate { Name = $"wf-{tag}", ActivitySequence = new ActivitySequenceModel() });
        var subscriptions = provider.GetRequiredService<IEventSubscriptionService>();
        var subscription = await subscriptions.CreateAsync(new EventSubscriptionModelNew
        {
            Name = $"wf-{tag}", InternalEventMessageName = "DataQueueStateChangedMessage",
            ObservableEntityId = queueId.ToString(), ObservableEntityStatus = (int)DataQueueStatus.Added,
            HandlerType = EventHandlerTypes.StartWorkflow, ActionEntityId = workflowId.ToString(), IsActive = true
        });

        var queues = provider.GetRequiredService<IDataQueuesWorkflowService>();
        var database = provider.GetRequiredService<IMasterDatabaseFactory>();

        // Pushing an item raises the Added state change the subscription observes; the handler log
        // is read right after with no wait.
        await queues.PushElementToQueueAsync(queueId, new DataQueueItemModelNew("item"));

        var log = Assert.Single(await database.QueryAsync<EventHandlerLog, List<EventHandlerLog>>(
            q => q.Where(l => l.EventSubscriptionId == subscription.Id).ToListAsync()));
        // The log's Error is passed as the failure message, so a failed handler shows its reason.
        Assert.True(log.Status == HandlerExecutionStatus.Success, log.Error);
        // A set LastInstanceId shows that a workflow instance was started from the schema.
        Assert.NotNull((await database.GetByIdAsync<GalmeRo.Workflows.Core.Data.Models.WorkflowSchema>(workflowId))!.LastInstanceId);

        // Deleting the subscription takes its handler logs and its observer with it.
        await subscriptions.DeleteAsync(subscription.Id);
        // HasAnyAsync being false after this second push shows both that the old handler logs were
        // deleted and that no new one was written.
        await queues.PushElementToQueueAsync(queueId, new DataQueueItemModelNew("item 2"));
        Assert.False(await database.HasAnyAsync<EventHandlerLog>(l => l.EventSubscriptionId == subscription.Id));
    }

    [Fact]
    public async Task An_event_whose_payload_fails_its_type_schema_is_logged_as_failed_and_runs_no_handler()
    {
        using var scope = master.Services.CreateScope();
        var provider = scope.ServiceProvider;
        using var hooks = new WebhookListener();
        // The webhook subscription points at the listener's root URL.
        var type = await CreateTypeWithWebhookAsync(provider, $"schema.{Guid.NewGuid():N}", AmountSchema, hooks.Url);
        var bus = provider.GetRequiredService<IEventBus>();

        // "a lot" is a string, failing the number type of "amount" in AmountSchema.
        await bus.PublishCustomEventAsync(type.Id, """{"amount":"a lot"}""");
        await bus.PublishCustomEventAsync(type.Id, """{"amount":2}""");

        // Sorting by createdOn puts the failed first publish at logs[0] and the valid second one
        // at logs[1].
        var logs = (await provider.GetRequiredService<IEventLogListService>().ListAsync(
            new EventLogListFilter { FastFilters = [new FastFilterItem(FilterElements.EventType, type.Id.ToString())] },
            [new ListSortingModel { Field = "createdOn" }], 0, 10)).Items;
        Assert.Equal([("Failed", true), ("Processed", false)], logs.Select(l => (l.Status, l.HasError)));
        Assert.Contains("amount", (await provider.GetRequiredService<IEventLogService>().GetByIdAsync(logs[0].Id)).Error);
        // The failed event has no handler logs, and the listener got only one request, carrying
        // the valid payload.
        Assert.Empty(await provider.GetRequiredService<IEventHandlerLogService>().GetByEventLogIdAsync(logs[0].Id));
        Assert.Equal("""{"amount":2}""", JsonDocument.Parse(Assert.Single(hooks.Calls).Body).RootElement.GetProperty("EventData").GetString());
    }

    [Fact]
    public async Task J33_Messages_of_a_RabbitMQ_queue_are_published_as_events_of_its_type()
    {
        using var scope = master.Services.CreateScope();
        var provider = scope.ServiceProvider;
        using var hooks = new WebhookListener();
        // The queue name doubles as the event type's name, unique per run.
        var queue = $"j33-{Guid.NewGuid():N}";
        var type = await CreateTypeWithWebhookAsync(provider, queue,
            """{"type":"object","properties":{"RawMessage":{"type":"object"}},"required":["RawMessage"]}""", hooks.Url);
        // A non-durable, auto-delete queue: RabbitMQ removes it once its last consumer goes away,
        // so runs leave no queues behind.
        var queueConfig = new RabbitMqQueueConfiguration { Name = queue, EventTypeId = type.Id, Durable = false, AutoDelete = true };
        // ActivatorUtilities resolves the consumer's other dependencies from the master services
        // and takes the explicit options, so the consumer runs with this configuration outside the
        // host.
        using var consumer = ActivatorUtilities.CreateInstance<RabbitMqConsumerService>(master.Services,
            Options.Create(new RabbitMqConfiguration { Enabled = true, HostName = "127.0.0.1", Queues = [queueConfig] }));
        await consumer.StartAsync(default);

        var factory = new ConnectionFactory { HostName = "127.0.0.1" };
        using (var connection = factory.CreateConnection())
        using (var channel = connection.CreateModel())
        {
            // Declared with the same durable and autoDelete flags as the consumer's configuration,
            // since RabbitMQ refuses to redeclare an existing queue with different flags.
            channel.QueueDeclare(queue, durable: false, exclusive: false, autoDelete: true, arguments: null);
            // The second body is no JSON object, so its event fails the type's schema and is not handed on.
            foreach (var body in new[] { """{"amount":7}""", "seven" })
                channel.BasicPublish("", queue, null, System.Text.Encoding.UTF8.GetBytes(body));
        }

        // Waits until both messages' events are Processed or Failed, then stops the consumer.
        var logs = await WaitForFinishedLogsAsync(provider, type.Id, 2);
        await consumer.StopAsync(default);

        // Order sorts the statuses, since the two events may finish in either order.
        Assert.Equal(["Failed", "Processed"], logs.Select(l => l.Status).Order());
        var call = JsonDocument.Parse(Assert.Single(hooks.Calls).Body).RootElement;
        var eventData = JsonDocument.Parse(call.GetProperty("EventData").GetString()!).RootElement;
        // The event data wraps the message: Queue names the source queue and RawMessage holds the
        // parsed JSON body.
        Assert.Equal((queue, 7), (eventData.GetProperty("Queue").GetString(), eventData.GetProperty("RawMessage").GetProperty("amount").GetInt32()));
        // The metadata marks the consumer as the event's source.
        Assert.Contains("rabbitmq_consumer", call.GetProperty("Metadata").GetString());
    }

    [Fact]
    public async Task J33_New_mails_of_an_IMAP_mailbox_are_published_as_events_and_marked_as_read()
    {
        using var scope = master.Services.CreateScope();
        var provider = scope.ServiceProvider;
        using var hooks = new WebhookListener();
        // The mailbox name serves as the IMAP user and the event type's name, so each run reads a
        // mailbox of its own.
        var mailbox = $"j33-{Guid.NewGuid():N}";
        var type = await CreateTypeWithWebhookAsync(provider, mailbox,
            """{"type":"object","properties":{"subject":{"type":"string","minLength":1}},"required":["subject"]}""", hooks.Url);

        // The local IMAP server (see .ci/run) accepts any user with the password "events".
        using var imap = new ImapClient();
        await imap.ConnectAsync("127.0.0.1", 1143, false);
        await imap.AuthenticateAsync(mailbox, "events");
        // The second mail has no subject, which the event type's schema refuses.
        foreach (var subject in new[] { "Invoice 42", "" })
        {
            // The mails are appended before the listener starts, so both are unread when it first
            // polls.
            var mail = new MimeMessage { Subject = subject, Body = new TextPart("plain") { Text = "Amount: 42" } };
            mail.From.Add(MailboxAddress.Parse("supplier@example.test"));
            mail.To.Add(MailboxAddress.Parse("robot@example.test"));
            await imap.Inbox.AppendAsync(mail);
        }

        // A one-second poll interval keeps the first poll well inside WaitForFinishedLogsAsync's
        // wait of about ten seconds.
        using var listener = ActivatorUtilities.CreateInstance<EmailListenerService>(master.Services, Options.Create(new EmailConfiguration
        {
            Enabled = true, Host = "127.0.0.1", Port = 1143, UseSsl = false, Username = mailbox, Password = "events",
            EventTypeId = type.Id, PollIntervalSeconds = 1
        }));
        await listener.StartAsync(default);
        var logs = await WaitForFinishedLogsAsync(provider, type.Id, 2);
        await listener.StopAsync(default);

        // Both mails become events; the empty subject fails the schema's minLength of 1.
        Assert.Equal(["Failed", "Processed"], logs.Select(l => l.Status).Order());
        // The event data has subject, from and body; the body is trimmed because the text part may
        // end with a line break.
        var eventData = JsonDocument.Parse(JsonDocument.Parse(Assert.Single(hooks.Calls).Body).RootElement.GetProperty("EventData").GetString()!).RootElement;
        Assert.Equal(("Invoice 42", "supplier@example.test", "Amount: 42"),
            (eventData.GetProperty("subject").GetString(), eventData.GetProperty("from").GetString(), eventData.GetProperty("body").GetString()!.Trim()));
        // Reopened read-only; no unseen mail left shows that both mails were marked as read,
        // including the one whose event failed.
        await imap.Inbox.OpenAsync(FolderAccess.ReadOnly);
        Assert.Empty(await imap.Inbox.SearchAsync(SearchQuery.NotSeen));
    }

    /// <summary>
    /// Creates the type through its service, then inserts a webhook subscription row directly; the
    /// anonymous object serialises to {"url":...}, the key the webhook handler reads.
    /// </summary>
    private static async Task<CustomEventTypeModelEdit> CreateTypeWithWebhookAsync(IServiceProvider provider, string name, string schema, string url)
    {
        var type = await provider.GetRequiredService<ICustomEventTypeService>().CreateAsync(new CustomEventTypeModelNew { Name = name, DataSchema = schema });
        await provider.GetRequiredService<IMasterDatabaseFactory>().RunInTransactionAsync(async db =>
        {
            db.Insert(new EventSubscription
            {
                Name = name, CustomEventTypeId = type.Id, HandlerType = EventHandlerTypes.WebhookCall, IsActive = true,
                HandlerConfiguration = JsonSerializer.Serialize(new { url })
            });
            await db.CommitAsync();
        });
        return type;
    }

    /// <summary>
    /// Polls the type's event logs every 100 ms, up to 100 times (about 10 s), until at least count
    /// of them are Processed or Failed; on timeout it returns the last list, so the caller's
    /// asserts report what was missing. Only the first 10 logs are read.
    /// </summary>
    private static async Task<List<EventLogListItem>> WaitForFinishedLogsAsync(IServiceProvider provider, long typeId, int count)
    {
        var logs = new List<EventLogListItem>();
        for (var i = 0; i < 100 && logs.Count(l => l.Status is "Processed" or "Failed") < count; i++)
        {
            await Task.Delay(100);
            logs = (await provider.GetRequiredService<IEventLogListService>().ListAsync(
                new EventLogListFilter { FastFilters = [new FastFilterItem(FilterElements.EventType, typeId.ToString())] }, [], 0, 10)).Items;
        }
        return logs;
    }

    /// <summary>
    /// A minimal HTTP server on a free loopback port that records the path and body of every
    /// request and answers 200.
    /// </summary>
    private sealed class WebhookListener : IDisposable
    {
        private readonly HttpListener _listener = new();

        public WebhookListener()
        {
            // Port 0 lets the OS pick a free port; the probe is stopped at once so HttpListener
            // can take that port through its prefix.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            _listener.Prefixes.Add(Url);
            _listener.Start();
            // The serve loop runs in the background, unawaited, until the listener is closed.
            _ = ServeAsync();
        }

        public string Url { get; }
        public ConcurrentQueue<(string Path, string Body)> Calls { get; } = new();

        private async Task ServeAsync()
        {
            // Once Dispose closes the listener, GetContextAsync throws and the loop returns.
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                using var reader = new StreamReader(context.Request.InputStream);
                // The request is recorded before the response is sent, so by the time the caller's
                // HTTP call completes its entry is already in Calls.
                Calls.Enqueue((context.Request.Url!.AbsolutePath, await reader.ReadToEndAsync()));
                context.Response.StatusCode = 200;
                context.Response.Close();
            }
        }

        /// <summary>
        /// Closing the listener ends ServeAsync through the exception in GetContextAsync.
        /// </summary>
        public void Dispose() => _listener.Close();
    }
}
