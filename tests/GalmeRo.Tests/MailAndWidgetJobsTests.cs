/*
 * Runs the monitoring widgets, the mail account services and the notification services against the
 * shared master fixture, the database, and the local SMTP and IMAP servers. Each test makes rows
 * and names carrying a random tag, so runs and other tests sharing the database do not see each
 * other's data. The widget test reads every global figure before and after inserting its rows and
 * compares the differences, so rows already in the database do not matter. The mail tests send
 * through the services, then poll the IMAP inbox with DeliveredAsync until the expected mails
 * arrive.
 */
using EVVIVIO.Utilities.QLicenseCore;
using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.BusinessLogic.Abstractions.Models.EmployeeCards;
using GalmeRo.BusinessLogic.Abstractions.Models.MailProviders;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using LogLevel = GalmeRo.Common.Models.LogLevel;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.SerializationTypes;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Common.Services.Abstractions.BlazorWidgetServices;
using GalmeRo.Common.ViewModels.BlazorComponents;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Schemas;
using MailAuthenticationTypes = GalmeRo.Workflows.Contracts.Models.Enums.MailAuthenticationTypes;
using GalmeRo.Workflows.Core.Data.Models;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using Master.Models.Enums;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using MimeKit;
using Quartz;

namespace GalmeRo.Tests;

/// <summary>
/// The SMTP server is exim on 127.0.0.1:2525 (smtp/exim.conf): it delivers every mail into the mailbox of the test IMAP
/// server's (imap/dovecot.conf, 127.0.0.1:1143) user "smtp"; both take any user with the password "events".
/// </summary>
[Collection(nameof(MasterCollection))]
public class MailAndWidgetJobsTests(MasterFixture master)
{
    /// <summary>
    /// Eight hex characters of a new GUID, put into names and subjects so searches and filters find
    /// only this run's rows and mails.
    /// </summary>
    private static string Tag() => Guid.NewGuid().ToString("N")[..8];

    /// <summary>Labels as "key count percent", so a test sees the arguments each widget passes.</summary>
    private sealed class Labels : IStringLocalizer
    {
        /// <summary>
        /// With no arguments the key is returned unchanged, as both name and value.
        /// </summary>
        public LocalizedString this[string name] => new(name, name);
        /// <summary>
        /// For example, the key "MonitoringQueueItemsNew" with the arguments 2 and 25 becomes
        /// "MonitoringQueueItemsNew 2 25".
        /// </summary>
        public LocalizedString this[string name, params object[] arguments] => new(name, string.Join(' ', [name, .. arguments]));
        public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures) => [];
    }

    [Fact]
    public async Task J22_Monitoring_widgets_show_the_figures_of_the_agents_items_licences_and_processes_made()
    {
        using var scope = master.Services.CreateScope();
        var provider = scope.ServiceProvider;
        var db = provider.GetRequiredService<IMasterDatabaseFactory>();
        var tag = Tag();
        var labels = new Labels();
        // Resolves a widget from the test scope and, if its type has a Localizer property, swaps
        // in Labels; where there is no such property, the `?.` skips the set.
        T Widget<T>() where T : class
        {
            var widget = provider.GetRequiredService<T>();
            typeof(T).GetProperty("Localizer")?.SetValue(widget, labels);
            return widget;
        }
        var agentsWidget = Widget<IAgentsWidgetService>();
        var hostsWidget = Widget<IHostsWidgetService>();
        var licencesWidget = Widget<ILicensesWidgetService>();
        var processesWidget = Widget<IProcessesWidgetService>();
        var donutWidget = Widget<ITasksDonutWidgetService>();
        var activeUsers = provider.GetRequiredService<IActiveUserWidgetService>();
        // Flattens every global figure into one array in a fixed order, so the before and after
        // arrays line up element by element for the subtraction in the assertion.
        async Task<int[]> GlobalFigures() =>
        [
            .. (await agentsWidget.GetAgentsCurrentStateDataAsync(default)).Select(i => i.Value),
            (await hostsWidget.GetHostsInfoConnectedData(default)).Value, await hostsWidget.GetHostsInfoTotalCount(default),
            (await hostsWidget.GetHostsInfoConnectedAgentsData(default)).Value, await hostsWidget.GetHostsInfoTotalAgentsCount(default),
            .. (await licencesWidget.GetLicensesCurrentStateDataAsync(default)).Select(i => i.Value),
            .. (await processesWidget.GetProcessesCurrentStateDataAsync(default)).Select(i => i.Value),
            .. (await donutWidget.GetTasksCurrentStateDataAsync(default)).Select(i => i.Value),
            await activeUsers.GetActiveUsersCount()
        ];

        // The background jobs would start or time out the new items while the widgets count them.
        var scheduler = await provider.GetRequiredService<ISchedulerFactory>().GetScheduler();
        // Standby only stops new triggers from firing; jobs already running go on, hence the wait
        // below.
        await scheduler.Standby();
        var licences = new List<RobotLicense>();
        try
        {
            // Waits at most 100 × 100 ms, about ten seconds, for running jobs to finish, then goes
            // on even if some are still running.
            for (var i = 0; i < 100 && (await scheduler.GetCurrentlyExecutingJobs()).Count > 0; i++)
                await Task.Delay(100);
            // Taken once the jobs are idle, so only this test's rows change the figures between
            // the two readings.
            var before = await GlobalFigures();

            var now = DateTime.UtcNow;
            var host = new Host(Guid.NewGuid()) { Name = $"j22-{tag}" };
            var queue = new DataQueue { Name = $"j22-{tag}", UniqueStatuses = "" };
            var workQueue = new WorkQueue { Name = $"j22-{tag}", Description = "" };
            var project = new RpaProject { Name = $"j22-{tag}" };
            var oldProject = new RpaProject { Name = $"j22-old-{tag}" };
            // Two valid licences and one expired one; the expected figures show only one free and
            // one busy licence, so the expired one is not counted.
            var (licence, busyLicence, expiredLicence) = (License(LicenseStatus.Valid), License(LicenseStatus.Valid), License(LicenseStatus.Expired));
            // Kept outside the try so the finally block can delete these licences even if an
            // assertion fails.
            licences.AddRange([licence, busyLicence, expiredLicence]);
            RobotLicense License(LicenseStatus status) => new()
            {
                Name = $"j22-{tag}", LicenseFile = "", LicenseUid = Guid.NewGuid().ToString(), LicenseHash = "", LicenseStatus = status,
                ExpirationDateStart = now.AddDays(-1), ExpirationDateEnd = now.AddDays(1)
            };
            // The parents are committed in a transaction of their own, because the rows below use
            // host.Id, queue.Id, project.Id and the licence ids.
            await db.RunInTransactionAsync(async d =>
            {
                d.InsertRange<object>([host, queue, workQueue, project, oldProject, licence, busyLicence, expiredLicence]);
                await d.CommitAsync();
            });
            // WorkQueueId 1 is the default queue that the definition stripe and the donut read.
            var definition = new WorkDefinition { Name = $"j22-{tag}", Description = "", ProjectId = project.Id, WorkQueueId = 1 };
            // Its one failed item must not appear in the process figures or the task list, because
            // the definition is marked deleted.
            var deleted = new WorkDefinition { Name = $"j22-deleted-{tag}", Description = "", ProjectId = oldProject.Id, WorkQueueId = 1, IsDeleted = true };
            // Unfinished items (New, InProgress) get no end time. Every other item ends 90 seconds
            // after it starts, which is where the average time of 90 in the top-tasks assertion
            // comes from.
            WorkItem Item(WorkDefinition d, long queueId, WorkStatus status, StartType start, int hoursAgo = 0) => new()
            {
                WorkDefinition = d, WorkQueueId = queueId, WorkStatus = status, StartType = start, CreationTime = now.AddHours(-hoursAgo),
                ExecutionStartTime = now.AddHours(-hoursAgo), ExecutionEndTime = status is WorkStatus.New or WorkStatus.InProgress ? null : now.AddHours(-hoursAgo).AddSeconds(90),
                WorkflowSchemaParameters = "", ClientVersion = "", ExecutionResult = "", CreatedBy = "j22", ModifiedBy = "j22"
            };
            // New and Processing items have no end time. The other items end at their creation
            // time, so a 30-hour-old item ends before a one-day period.
            DataQueueItem QueueItem(QueueItemStatus status, int hoursAgo = 0) => new()
            {
                DataQueueId = queue.Id, Status = status, CreationTime = now.AddHours(-hoursAgo), Table = "",
                ProcessEndTime = status is QueueItemStatus.New or QueueItemStatus.Processing ? null : now.AddHours(-hoursAgo)
            };
            await db.RunInTransactionAsync(async d =>
            {
                // A single commit makes every counted row visible at once.
                d.InsertRange<object>([
                    new Agent(Guid.NewGuid()) { Name = $"j22-a-{tag}", Action = AgentAction.Start, HostId = host.Id, Detailed = new() },
                    new Agent(Guid.NewGuid()) { Name = $"j22-b-{tag}", Action = AgentAction.Start, Detailed = new() },
                    new Agent(Guid.NewGuid()) { Name = $"j22-c-{tag}", Action = AgentAction.Stop, HostId = host.Id, Detailed = new() },
                    new AgentSession(), new AgentSession(), new AgentSession { DisconnectTime = now },
                    new ConnectedHost { HostId = host.Id, Key = Guid.NewGuid(), HostVersion = "1", LastPing = 1 },
                    new ConnectedHost { HostId = host.Id, Key = Guid.NewGuid(), HostVersion = "1" },
                    new LicenseUtilization { RobotLicenseId = busyLicence.Id, UserId = "j22", UtilizeStartTime = now },
                    new LicenseUtilization { RobotLicenseId = licence.Id, UserId = "j22", UtilizeStartTime = now.AddHours(-1), UtilizeEndTime = now },
                    new WorkflowSchema(new WorkflowSchemaModelCreate { Name = $"j22-1-{tag}", ActivitySequence = new() }) { LastStatus = WorkflowStatuses.InProgress },
                    new WorkflowSchema(new WorkflowSchemaModelCreate { Name = $"j22-2-{tag}", ActivitySequence = new() }) { LastStatus = WorkflowStatuses.Failed },
                    new WorkflowSchema(new WorkflowSchemaModelCreate { Name = $"j22-3-{tag}", ActivitySequence = new() }) { LastStatus = WorkflowStatuses.Canceled },
                    new WorkflowSchema(new WorkflowSchemaModelCreate { Name = $"j22-4-{tag}", ActivitySequence = new() }) { LastStatus = WorkflowStatuses.Failed, IsDeleted = true },
                    definition, deleted,
                    // Of the default queue's items the latest (highest id) one stands for the definition in the donut.
                    Item(definition, 1, WorkStatus.Succeed, StartType.Api, hoursAgo: 30), Item(definition, 1, WorkStatus.Failed, StartType.Api),
                    Item(definition, 1, WorkStatus.Succeed, StartType.Api), Item(definition, 1, WorkStatus.Succeed, StartType.Scheduler),
                    Item(definition, 1, WorkStatus.Stopped, StartType.Manually), Item(definition, 1, WorkStatus.New, StartType.Manually),
                    Item(definition, 1, WorkStatus.InProgress, StartType.Process),
                    Item(deleted, 1, WorkStatus.Failed, StartType.Api),
                    Item(definition, workQueue.Id, WorkStatus.New, StartType.Api), Item(definition, workQueue.Id, WorkStatus.Failed, StartType.Api),
                    Item(definition, workQueue.Id, WorkStatus.Canceled, StartType.Api), Item(definition, workQueue.Id, WorkStatus.Succeed, StartType.Api, hoursAgo: 30),
                    QueueItem(QueueItemStatus.New), QueueItem(QueueItemStatus.New), QueueItem(QueueItemStatus.Processing),
                    QueueItem(QueueItemStatus.Processed), QueueItem(QueueItemStatus.Processed), QueueItem(QueueItemStatus.Failed),
                    QueueItem(QueueItemStatus.Failed, hoursAgo: 30), QueueItem(QueueItemStatus.TimedOut), QueueItem(QueueItemStatus.Retried)
                ]);
                // User activity is recorded through the service after the commit, not inserted as
                // rows.
                await d.CommitAsync();
            });
            var userActivity = provider.GetRequiredService<IUserActivityService>();
            // The same user twice and one other user: the active-user figure rises by 2, not 3, so
            // repeated actions count once.
            foreach (var user in new[] { $"j22-ann-{tag}", $"j22-bob-{tag}", $"j22-ann-{tag}" })
                await userActivity.UpdateUserLastActionAsync(user);

            // The expected changes include licences free 1 and busy 1 and active users 2; the
            // deleted definition's failed item does not appear in the process figures.
            var after = await GlobalFigures();
            // Agents busy/starting/stopping/free, hosts connected/total/pinging/agents, licences free/busy,
            // processes running/success/failed/other, donut running/success/failed/other, active users.
            Assert.Equal([2, 2, 1, 1, 2, 1, 1, 2, 1, 1, 1, 0, 1, 1, 0, 1, 0, 0, 2], after.Zip(before, (a, b) => a - b));
            // The first agents item is "busy", and its label carries the figure as its first
            // argument.
            Assert.Equal(["MonitoringAgentsBusy", "2"], (await agentsWidget.GetAgentsCurrentStateDataAsync(default)).First().Label.Split(' ')[..2]);

            // The period is built with default settings; the 30-hour-old items fall outside it,
            // which the stripe counts below rely on.
            var day = new DatePeriod();
            async Task<string[]> Stripe(Task<IEnumerable<MonitoringDataItem>> data) => [.. (await data).Select(i => i.Label)];
            // New, processing, success, failed, other: items ended before the period are left out; the percentages are of their sum.
            Assert.Equal(["MonitoringQueueItemsNew 2 25", "MonitoringQueueItemsProcessing 1 13", "MonitoringQueueItemsSuccess 2 25",
                    "MonitoringQueueItemsFailed 1 13", "MonitoringQueueItemsOther 2 25"],
                await Stripe(Widget<IDataWidgetService>().GetQueuesStatDataAsync(day, queue.Id, default)));
            // Work queue stripe: the 30-hour-old success drops out, leaving new, failed and
            // canceled items, one each of 3, so 33 apiece.
            Assert.Equal(["MonitoringQueueItemsNew 1 33", "MonitoringQueueItemsProcessing 0 0", "MonitoringQueueItemsSuccess 0 0",
                    "MonitoringQueueItemsFailed 1 33", "MonitoringQueueItemsOther 1 33"],
                await Stripe(Widget<IWorkQueuesStripeWidgetService>().GetWorkQueuesStatDataAsync(day, workQueue.Id, false, default)));
            // Of the default queue only; new and running items are counted once, in their own segments.
            Assert.Equal(["MonitoringQueueItemsNew 1 17", "MonitoringQueueItemsProcessing 1 17", "MonitoringQueueItemsSuccess 2 33",
                    "MonitoringQueueItemsFailed 1 17", "MonitoringQueueItemsOther 1 17"],
                await Stripe(Widget<IWorkDefinitionsStripeWidgetService>().GetWorkDefinitionsStatDataAsync(day, definition.Id, default)));
            // Only finished items inside the period count, across both queues. By API there are
            // the default-queue failure and success plus the work-queue failure and cancel, 4 of 6
            // = 67. The stopped item counts as manual and the scheduler success as scheduler. The
            // new manual item and the running process item have not ended, so they are not
            // counted.
            Assert.Equal(["MonitoringFinishedTasksByApi 4 67", "MonitoringFinishedTasksByManual 1 17", "MonitoringFinishedTasksByProcesses 0 0",
                    "MonitoringFinishedTasksByScheduler 1 17"],
                await Stripe(Widget<IFinishedTasksStripeWidgetService>().GetFinishedTasksStatDataAsync(day, definition.Id, default)));
            var listed = (await Widget<IFinishedTasksStripeWidgetService>().GetTaskListAsync(default)).Items.Select(i => i.Name).ToList();
            Assert.Contains(definition.Name, listed);
            Assert.DoesNotContain(deleted.Name, listed);

            // A large limit so this run's definition is listed even among the definitions other
            // tests leave behind.
            var top = Assert.Single(await provider.GetRequiredService<ITopTasksWidgetService>().GetTopTasksDataAsync(day, 1000), t => t.Id == definition.Id);
            // The last twelve hours only; the average counts whole minutes too.
            Assert.Equal((9, 1, 2, 2, 4, 90), (top.StartsCount, top.RunningCount, top.SuccessCount, top.FailedCount, top.OtherStatusCount, top.AvgTimeSec));
        }
        finally
        {
            // Restarts the triggers before the cleanup, so the scheduler runs again even if the
            // cleanup fails.
            await scheduler.Start();
            // Licences of the stand-in are never valid: the rows made here go again.
            var ids = licences.Select(l => l.Id).ToArray();
            await db.RunInTransactionAsync(async d =>
            {
                // Utilizations first, since they refer to the licences deleted next.
                await d.ExecuteDeleteAsync<LicenseUtilization>(q => q.Where(u => ids.Contains(u.RobotLicenseId)));
                await d.ExecuteDeleteAsync<RobotLicense>(q => q.Where(l => ids.Contains(l.Id)));
                await d.CommitAsync();
            });
        }
    }

    /// <summary>An account on the local servers: SMTP on 2525, IMAP on 1143 unless left out, both as the IMAP user "smtp".</summary>
    private static MailAccountSettings Account(string name, string password, bool withImap = true) => new()
    {
        Name = name, Login = "smtp", Email = $"{name}@galmero.test", Password = password, AuthenticationType = MailAuthenticationTypes.Default,
        Protocols = [
            new() { Protocol = MailProtocols.Smtp, Host = "127.0.0.1", Port = 2525 },
            .. withImap ? [new MailAccountSettingsProtocol { Protocol = MailProtocols.Imap, Host = "127.0.0.1", Port = 1143 }] : Array.Empty<MailAccountSettingsProtocol>()
        ]
    };

    /// <summary>The delivered mails whose subject holds the text, read from the "smtp" mailbox (delivery takes a moment).</summary>
    private static async Task<List<MimeMessage>> DeliveredAsync(string subjectPart, int count)
    {
        // Polls up to 50 times with 200 ms between tries, about ten seconds. Each try rebuilds the
        // list from a fresh search, so it reflects the mailbox at that moment. When count mails
        // are not found in time, it returns the last, shorter list, and the caller's assertion
        // fails on it.
        using var imap = new ImapClient();
        await imap.ConnectAsync("127.0.0.1", 1143, false);
        await imap.AuthenticateAsync("smtp", "events");
        // Read-only, so fetching here does not mark mails read and does not change what the
        // monitoring service later finds unread.
        await imap.Inbox.OpenAsync(FolderAccess.ReadOnly);
        var found = new List<MimeMessage>();
        for (var i = 0; i < 50; i++, await Task.Delay(200))
        {
            // Asks the server to report new mail to the open folder before searching.
            await imap.Inbox.CheckAsync();
            found = [];
            foreach (var uid in await imap.Inbox.SearchAsync(SearchQuery.SubjectContains(subjectPart)))
                found.Add(await imap.Inbox.GetMessageAsync(uid));
            // With count 0 the loop ends after the first search; J24 uses this to assert that no
            // mail arrived.
            if (found.Count >= count)
                break;
        }
        await imap.DisconnectAsync(true);
        return found;
    }

    [Fact]
    public async Task J23_Mail_accounts_are_stored_listed_and_checked_and_send_and_read_mail_on_the_local_servers()
    {
        using var scope = master.Services.CreateScope();
        var provider = scope.ServiceProvider;
        var tag = Tag();
        var list = provider.GetRequiredService<IMailAccountListService>();
        var accounts = provider.GetRequiredService<IMailAccountsService>();

        // The second account has a wrong password and no IMAP entry, giving a one-protocol account
        // whose SMTP login fails.
        var id = await list.CreateAsync(Account($"j23-{tag}", "events"));
        var wrongId = await list.CreateAsync(Account($"j23-wrong-{tag}", "wrong", withImap: false));
        // The stored password is not the plain text that was given.
        Assert.NotEqual("events", (await list.GetByIdOrThrowAsync(id)).Password);
        // Searching by the tag lists only this run's two accounts, in creation order.
        var listed = await list.ListAsync(new MailAccountListFilter { SearchTerm = tag }, [], 0, 10);
        // Each account's servers are listed as host:port in protocol order.
        Assert.Equal([(id, "127.0.0.1:2525|127.0.0.1:1143"), (wrongId, "127.0.0.1:2525")],
            listed.Items.Select(i => (i.Id, string.Join('|', i.MailServers))));

        // An edit with a blank password keeps the stored one.
        var edit = Account($"j23-{tag}", "");
        edit.Id = id;
        edit.Description = "edited";
        await list.UpdateAsync(edit);
        var saved = await accounts.GetByIdAsync(id);
        // A full edit still keeps both protocols, and the stored password reads back as "events".
        Assert.Equal(("edited", "events", 2), (saved.Description, saved.Password, saved.Protocols!.Count));
        await list.SetDefaultAsync(id);
        // The default is checked through the second service, so both services see the same stored
        // state.
        Assert.Equal(id, (await accounts.GetDefaultAsync())!.Id);

        // The check of an edited account fills its blank password from the stored one; a wrong password fails its SMTP check.
        var connectivity = provider.GetRequiredService<IMailServerConnectivityService>();
        var check = Account($"j23-{tag}", "");
        check.Id = id;
        // A null value means the protocol's check passed; a key for each protocol shows that both
        // were tried.
        Assert.Equal(new Dictionary<MailProtocols, string> { [MailProtocols.Smtp] = null!, [MailProtocols.Imap] = null! },
            await connectivity.CheckConnectivityAsync(check));
        // The account with the wrong password has only SMTP, so only that key appears, holding the
        // localizer key of the error.
        Assert.Equal(new Dictionary<MailProtocols, string> { [MailProtocols.Smtp] = "GenericSmtpErrorMessage" },
            await connectivity.CheckConnectivityAsync(await accounts.GetByIdAsync(wrongId)));

        // A message without a sender goes from the default account (MailKit); System.Net.Mail sends with the same settings.
        await provider.GetRequiredService<IMasterMailService>().SendMailAsync(new EmailMessage($"j23 {tag} kit", "<p>via MailKit</p>", $"to-{tag}@galmero.test"));
        await provider.GetRequiredService<ISystemNetMailProviderService>().SendMailAsync(
            new MailSettings(saved, MailProtocols.Smtp), $"j23 {tag} net", "<p>via System.Net.Mail</p>", $"net-{tag}@galmero.test");
        // Both mails share the subject prefix, so a single search waits for the pair.
        Assert.Equal(2, (await DeliveredAsync($"j23 {tag}", 2)).Count);

        // Monitoring reads the first unread match and marks it read, so the next read finds none.
        var monitoring = provider.GetRequiredService<IEmailMonitoringService>();
        // The "net-" recipient filter picks the System.Net.Mail message over the MailKit one,
        // though both subjects match.
        List<EmailMonitoringFilterParameter> filters = [new() { FilterName = "SubjectContains", FilterValue = $"j23 {tag}" }, new() { FilterName = "ToContains", FilterValue = "net-" }];
        var read = await monitoring.GetEmailMessageAsync(id, "", true, 10, filters);
        // The sender is the account's own address, and the receivers are the single recipient.
        Assert.Equal(($"j23 {tag} net", $"j23-{tag}@galmero.test", $"net-{tag}@galmero.test"), (read.Subject, read.Senders, read.Receivers));
        Assert.Contains("via System.Net.Mail", read.MessageBody);
        Assert.Null(await monitoring.GetEmailMessageAsync(id, "", true, 10, filters));
        // The folder list is read over the account's IMAP settings.
        Assert.Contains("INBOX", await monitoring.GetMailFolderHierarchyAsync(id));
        // The wrong account has no IMAP entry, so its folder list comes back empty rather than
        // throwing.
        Assert.Empty(await monitoring.GetMailFolderHierarchyAsync(wrongId));
    }

    [Fact]
    public async Task J24_Robot_error_and_user_lock_mails_reach_their_recipients_and_employee_cards_are_kept()
    {
        using var scope = master.Services.CreateScope();
        var provider = scope.ServiceProvider;
        var db = provider.GetRequiredService<IMasterDatabaseFactory>();
        var tag = Tag();
        var list = provider.GetRequiredService<IMailAccountListService>();
        // Makes the new account the default; a message with no sender goes from the default
        // account, as J23 shows.
        await list.SetDefaultAsync(await list.CreateAsync(Account($"j24-{tag}", "events")));

        // The robot error mail takes the work item's latest error log, in the admin's language.
        var now = DateTime.UtcNow;
        var project = new RpaProject { Name = $"j24-project-{tag}" };
        // The agent's notification address is where the robot error mail must go.
        var agent = new Agent(Guid.NewGuid()) { Name = $"j24-robot-{tag}", Detailed = new() { NotificationEmail = $"robot-{tag}@galmero.test" } };
        // Project and agent are committed first, because the work item refers to project.Id and
        // agent.Id.
        await db.RunInTransactionAsync(async d =>
        {
            d.InsertRange<object>([project, agent]);
            await d.CommitAsync();
        });
        // The version is not inserted on its own. It reaches the database through the item's
        // navigation, and version.Id is only read after that insert.
        var version = new RpaProjectVersion { ProjectId = project.Id, Version = "1.2.0", SettingId = 1 };
        var item = new WorkItem
        {
            WorkDefinition = new WorkDefinition { Name = $"j24-task-{tag}", Description = "", ProjectId = project.Id, WorkQueueId = 1 },
            ProjectVersion = version, WorkQueueId = 1, WorkStatus = WorkStatus.Failed, CreationTime = now, ExecutionStartTime = now,
            ExecutionEndTime = now, WorkflowSchemaParameters = "", ClientVersion = "", ExecutionResult = "", AgentId = agent.Id
        };
        // The first commit gives the item its id, which the logs below need, so the item and its
        // logs go through two commits.
        await db.RunInTransactionAsync(async d =>
        {
            d.Insert(item);
            await d.CommitAsync();
            WorkItemLog Log(LogLevel level, string message, int minute) => new()
            {
                WorkItemId = item.Id, WorkDefinitionId = item.WorkDefinitionId, WorkDefinitionName = "", ProjectName = "", Level = level, Message = message, Time = now.AddMinutes(minute)
            };
            // Two errors a minute apart and a later information line: the mail must carry the
            // newer error ("selector not found"). Neither the older error nor the information line
            // may win.
            d.InsertRange([Log(LogLevel.Error, "first failure", 0), Log(LogLevel.Error, "selector not found", 1), Log(LogLevel.Information, "closing", 2)]);
            await d.CommitAsync();
        });
        var robots = provider.GetRequiredService<IRobotNotificationService>();
        await robots.SendRobotErrorNotificationAsync(item.Id, agent);
        // The subject search uses the task name, and exactly one mail must match it.
        var robotMail = Assert.Single(await DeliveredAsync($"j24-task-{tag}", 1));
        Assert.Equal($"robot-{tag}@galmero.test", robotMail.To.Mailboxes.Single().Address);
        Assert.Contains(agent.Name, robotMail.Subject);
        foreach (var part in new[] { "selector not found", agent.Name, project.Name, item.Id.ToString(), version.Id.ToString() })
            Assert.Contains(part, robotMail.HtmlBody);
        Assert.DoesNotContain("first failure", robotMail.HtmlBody);
        // Notification is needed only when the item's status is among the flags: Failed is in
        // Failed|Stopped, but Stopped and Succeed are not in Failed alone.
        Assert.Equal((true, false, false), (robots.IsNotificationNeeded(NotificationStatus.Failed | NotificationStatus.Stopped, WorkStatus.Failed),
            robots.IsNotificationNeeded(NotificationStatus.Failed, WorkStatus.Stopped), robots.IsNotificationNeeded(NotificationStatus.Failed, WorkStatus.Succeed)));

        // A lock mail goes to each recipient; one bad address or an unknown language sends none.
        var users = provider.GetRequiredService<IUserNotificationService>();
        // The whole recipient list is rejected for its one malformed address before anything is
        // sent; the check at the end confirms that no mail for this user arrived.
        await Assert.ThrowsAsync<ArgumentException>(() => users.SendUserLockNotificationAsync($"bob-{tag}", $"c-{tag}@galmero.test;not an address", "en"));
        // "de" is an unknown language here, so the call throws instead of falling back.
        await Assert.ThrowsAsync<ArgumentException>(() => users.SendUserLockNotificationAsync($"bob-{tag}", $"c-{tag}@galmero.test", "de"));
        // Recipients are split on ";" with the space after it trimmed, giving one mail per
        // address.
        await users.SendUserLockNotificationAsync($"ann-{tag}", $"a-{tag}@galmero.test; b-{tag}@galmero.test", "en");
        var lockMails = await DeliveredAsync($"User ann-{tag} is locked", 2);
        // Ordered before comparing, because the two mails may arrive in either order.
        Assert.Equal([$"a-{tag}@galmero.test", $"b-{tag}@galmero.test"], lockMails.Select(m => m.To.Mailboxes.Single().Address).Order());
        // Either mail will do, since both carry the same body with the user's name in bold.
        Assert.Contains($"<b>ann-{tag}</b>", lockMails[0].HtmlBody);
        // With count 0 this is a single search for the user whose sends threw; none of the mails
        // may have been delivered.
        Assert.Empty(await DeliveredAsync($"bob-{tag}", 0));

        var cards = provider.GetRequiredService<IEmployeeCardService>();
        var (ann, bob) = ($"j24-ann-{tag}", $"j24-bob-{tag}");
        // Both cards start empty. One is filled in and the other deleted, so the lookups show that
        // an update persists and that a deleted card is gone.
        await cards.CreateEmptyEmployeeCardAsync(ann);
        await cards.CreateEmptyEmployeeCardAsync(bob);
        await cards.UpdateEmployeeCardAsync(ann, new EmployeeCardModelEdit { EmployeeId = "E-7", EmployeeFullName = "Ann Lee", DepartmentId = "D-2", DepartmentName = "Audit" });
        await cards.DeleteEmployeeCardAsync(bob);
        var card = await cards.FindEmployeeCardByAssociatedUserIdAsync(ann);
        Assert.Equal(("E-7", "Ann Lee", "D-2", "Audit"), (card.EmployeeId, card.EmployeeFullName, card.DepartmentId, card.DepartmentName));
        // Looking up a deleted card gives null, not an exception.
        Assert.Null(await cards.FindEmployeeCardByAssociatedUserIdAsync(bob));
    }
}
