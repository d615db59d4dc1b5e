/*
 * Integration tests drive the RPA parameter, work definition, data queue, work queue and scheduler
 * services through the shared master fixture's container, each test in its own scope. Rows get
 * GUID-suffixed names so tests sharing one database do not collide. Projects, access groups and
 * work items are inserted straight through the master database factory as the system master user.
 * Several tests also use the same container's Quartz scheduler: they trigger a background job by
 * key, read a scheduler's trigger, or attach a listener that turns a job run into an awaitable
 * task. Database and Quartz state outlive each test, so most assertions look up the ids a test
 * created rather than expecting exact totals.
 */
using System.Text;
using System.Text.Json;
using GalmeRo.BusinessLogic.Abstractions.Models.DataQueueItems;
using GalmeRo.BusinessLogic.Abstractions.Models.DataQueues;
using GalmeRo.BusinessLogic.Abstractions.Models.RpaParameters;
using GalmeRo.BusinessLogic.Abstractions.Models.Schedulers;
using GalmeRo.BusinessLogic.Abstractions.Models.ScheduleTypes;
using GalmeRo.BusinessLogic.Abstractions.Models.WorkDefinitions;
using GalmeRo.BusinessLogic.Abstractions.Models.WorkParameters;
using GalmeRo.BusinessLogic.Abstractions.Models.WorkQueues;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Abstractions.Services.Bll;
using GalmeRo.BusinessLogic.Exceptions;
using GalmeRo.BusinessLogic.QuartzJobs.TasksJobs;
using GalmeRo.Common.Common;
using GalmeRo.Common.Exceptions;
using GalmeRo.Common.Exceptions.DataExceptions;
using GalmeRo.Common.Exceptions.QueueExceptions;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.Exceptions;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.QueueServiceModels;
using GalmeRo.Common.Services.Abstractions;
using Microsoft.Extensions.DependencyInjection;

namespace GalmeRo.Tests;

/// <summary>Parameters, work definitions, data queues, work queues and schedulers (J14–J17, J19).</summary>
[Collection(nameof(MasterCollection))]
public class QueueJobsTests(MasterFixture master)
{
    /// <summary>
    /// Keeps the prefix and appends the first eight of the 32 hex digits of a new GUID, so "dq"
    /// gives a name like "dq-3f9a0c1e". Names must differ because every test in the collection
    /// shares one database.
    /// </summary>
    private static string Unique(string prefix) => prefix + "-" + Guid.NewGuid().ToString("N")[..8];

    /// <summary>
    /// Creates a project for work definitions to belong to, inserting it in a transaction run as
    /// SystemMasterUser. The id is read from the object after commit, so the insert is expected to
    /// fill it in.
    /// </summary>
    private static async Task<long> NewProjectAsync(IServiceProvider services)
    {
        var project = new RpaProject { Name = Unique("project"), CreatedBy = "test" };
        await services.GetRequiredService<IMasterDatabaseFactory>().RunInTransactionSkipPermissionAsync(async db =>
        {
            db.Insert(project);
            await db.CommitAsync();
        }, SystemMasterUser.Create());
        return project.Id;
    }

    [Fact]
    public async Task J14_secure_parameters_are_stored_encrypted_and_read_back_decrypted()
    {
        using var scope = master.Services.CreateScope();
        var sp = scope.ServiceProvider;
        // The start made the key (another test of the run may have wiped the tables since): ensuring
        // it again keeps the existing key.
        var credentials = sp.GetRequiredService<ICredentialManager>();
        await credentials.EnsureCredentialInfoExistAsync();
        var keyInfo = (await credentials.GetCredentialInfo())!;
        await credentials.EnsureCredentialInfoExistAsync();
        Assert.Equal(keyInfo.SecretKey, (await credentials.GetCredentialInfo())!.SecretKey);
        // Besides the key itself, the encryption service must report the stored credential info as
        // up to date before any secret is written below.
        Assert.True(await sp.GetRequiredService<IEncryptionService>().CredentialInfoIsUpToDate());

        var list = sp.GetRequiredService<IRpaParameterListService>();
        var key = Unique("j14");
        // Three parameter kinds: a standard credential with a single secret value, an auth
        // credential with login and password, and plain text that serves as the unencrypted
        // control.
        var passwordId = await list.CreateAsync(new RpaParameterModelCreate { Key = key + "-pw", Type = DataType.StandardCredential, Value = "s3cret" });
        var authId = await list.CreateAsync(new RpaParameterModelCreate { Key = key + "-auth", Type = DataType.AuthCredential, Login = "robot", Password = "p@ss" });
        var textId = await list.CreateAsync(new RpaParameterModelCreate { Key = key + "-text", Type = DataType.Text, Value = "plain" });

        var parameters = sp.GetRequiredService<IRpaParameterService>();
        // Reads the stored rows, so secret values come back as stored rather than decrypted. Only
        // the text parameter must equal its input.
        var stored = await parameters.ListByIdsArrAsync([passwordId, authId, textId]);
        Assert.Equal(3, stored.Count);
        Assert.DoesNotContain("s3cret", stored.Single(p => p.Id == passwordId).Value);
        Assert.DoesNotContain("p@ss", stored.Single(p => p.Id == authId).Value);
        Assert.Equal("plain", stored.Single(p => p.Id == textId).Value);
        // GetCredentialById is the decrypting read for credential types and returns the original
        // s3cret.
        Assert.Equal("s3cret", await parameters.GetCredentialById(passwordId, null));
        // An edit that sends only the login keeps the stored password.
        var authEdit = (await list.GetByIdAsync(authId))!;
        // The with-expression copies the fetched edit model, changing only the login and setting
        // the password to null.
        await list.UpdateAsync(authEdit with { Login = "robot2", Password = null });
        // The workflow service returns the auth credential as a JSON string, so both fields are
        // checked after deserializing it.
        var auth = JsonSerializer.Deserialize<AuthCredentialModel>((await sp.GetRequiredService<IRpaParameterWorkflowService>().GetValueById(authId, null))!)!;
        Assert.Equal(("robot2", "p@ss"), (auth.Login, auth.Password));

        // A robot (any agent: no access group) reads and changes values; the list blanks secrets.
        var hub = sp.GetRequiredService<IRpaParameterHubService>();
        Assert.Equal("plain", await hub.GetValueByKey(key + "-text", 4242));
        // The hub update replaces the credential's secret, and the following key lookup reads it
        // back decrypted as n3w.
        await hub.UpdateByIdAsync(passwordId, 4242, "n3w");
        Assert.Equal("n3w", await hub.GetCredentialByKey(key + "-pw", 4242));
        // No parameter with this key exists yet, so the hub creates one, as the follow-up read
        // shows.
        await hub.UpdateOrCreateByKeyAsync(key + "-robot", 4242, "from robot");
        Assert.Equal("from robot", await hub.GetValueByKey(key + "-robot", 4242));
        // Offset 0 and size 1000 take one large page, enough to find the ids checked here in a
        // shared table.
        var listed = await list.ListAsync(new RpaParameterListFilter(), null, 0, 1000);
        Assert.Equal("", listed.Items.Single(i => i.Id == passwordId).Value);
        Assert.Equal("plain", listed.Items.Single(i => i.Id == textId).Value);
        // A filter row still without a value is left out of the filter instead of breaking it.
        var filtered = await list.ListAsync(new RpaParameterListFilter
        {
            CustomFilters =
            [
                new CustomFilterItem { FieldId = "Key", ValueType = FilterValueTypes.String, ConditionOperator = FilterConditions.Contains },
                new CustomFilterItem { FieldId = "Key", ValueType = FilterValueTypes.String, ConditionOperator = FilterConditions.StartsWith, Value = key + "-text" }
            ]
        }, null, 0, 1000);
        // The empty Contains row is dropped, so only the StartsWith condition filters. Of the keys
        // created so far (suffixes -pw, -auth, -text and -robot), only the -text one matches.
        Assert.Equal([textId], filtered.Items.Select(i => i.Id));

        // Mistakes the code checks: a secret asked for as a plain value, a non-number for an integer.
        await Assert.ThrowsAsync<GetSecureDataException>(() => parameters.GetValueById(passwordId, null));
        // The integer type is checked by parsing, so "abc" throws a FormatException, while "42"
        // then creates the key and reads back as-is.
        await Assert.ThrowsAsync<FormatException>(() => parameters.UpdateOrCreateByKeyAsync(key + "-int", "abc", type: DataType.Integer));
        await parameters.UpdateOrCreateByKeyAsync(key + "-int", "42", type: DataType.Integer);
        Assert.Equal("42", await parameters.GetValueByKey(key + "-int", null));
    }

    [Fact]
    public async Task A_new_credential_key_re_encrypts_the_stored_secrets_so_they_still_read_back()
    {
        using var scope = master.Services.CreateScope();
        var sp = scope.ServiceProvider;
        var credentials = sp.GetRequiredService<ICredentialManager>();
        await credentials.EnsureCredentialInfoExistAsync();
        // The old key and old cipher text are captured first, so the rotation can be shown to
        // change both while the decrypted secret stays the same.
        var oldKey = (await credentials.GetCredentialInfo())!.SecretKey;
        var parameters = sp.GetRequiredService<IRpaParameterService>();
        var id = await sp.GetRequiredService<IRpaParameterListService>()
            .CreateAsync(new RpaParameterModelCreate { Key = Unique("rotate"), Type = DataType.StandardCredential, Value = "keep-me" });
        var oldCipher = (await parameters.ListByIdsArrAsync([id])).Single().Value;

        // The report's FailedSecrets is checked so that the secret made here is not among the ones
        // the rotation failed on.
        var report = await credentials.ChangeCredentialInfo(skipUnDecryptedSecrets: true);

        Assert.DoesNotContain(report.FailedSecrets, s => s is RpaParameter p && p.Id == id);
        Assert.NotEqual(oldKey, (await credentials.GetCredentialInfo())!.SecretKey);
        // A changed cipher with an unchanged plaintext shows the secret was re-encrypted under the
        // new key.
        Assert.NotEqual(oldCipher, (await parameters.ListByIdsArrAsync([id])).Single().Value);
        Assert.Equal("keep-me", await parameters.GetCredentialById(id, null));
    }

    [Fact]
    public async Task J15_work_definitions_keep_their_parameters_through_create_and_edit()
    {
        using var scope = master.Services.CreateScope();
        var sp = scope.ServiceProvider;
        var rpaParameterId = await sp.GetRequiredService<IRpaParameterListService>()
            .CreateAsync(new RpaParameterModelCreate { Key = Unique("j15"), Type = DataType.Integer, Value = "7" });
        // The model mixes a data parameter that points at the RPA parameter with a text parameter
        // that carries its value inline. The test relies on a work queue with id 1 being present.
        var model = new WorkDefinitionModel
        {
            Name = Unique("work"), Description = "j15", ProjectId = await NewProjectAsync(sp), WorkQueueId = 1,
            WorkDefinitionParams =
            [
                new WorkParamModel { Name = "count", Type = "data", RpaParameterId = rpaParameterId },
                new WorkParamModel { Name = "greeting", Type = "text", ParameterValue = "hello" },
            ]
        };
        var works = sp.GetRequiredService<IWorkDefinitionListService>();
        var id = (await works.CreateAsync(model))!.Value;

        // Stored parameters come back as different subclasses by type: a data parameter keeps the
        // referenced id in DataId, and a text parameter keeps its literal Value.
        var sent = (await sp.GetRequiredService<IWorkParameterListService>().ListByIdAsync(id)).Items;
        Assert.Equal(2, sent.Count);
        Assert.Equal(rpaParameterId, Assert.IsType<WorkItemDataParameter>(sent.Single(p => p.ParameterName == "count")).DataId);
        Assert.Equal("hello", Assert.IsType<WorkItemUserInputParameter>(sent.Single(p => p.ParameterName == "greeting")).Value);
        // The execution form resolves the data parameter to its RPA parameter, which makes the
        // value "7" visible here.
        var forExecution = await sp.GetRequiredService<IWorkDefinitionsService>().GetForExecutionAsync(id);
        Assert.Equal("7", forExecution.WorkDefinitionParams.Single(p => p.Name == "count").RpaParameter.Value);
        // The new work must appear in all three listings: the full list, the filtered page and the
        // UI page.
        Assert.Contains(await works.ListAllWorkDefinitionsAsync(), p => p.Id == id);
        Assert.Contains((await works.ListAsync(new WorkDefinitionListFilter(), [], 0, 1000)).Items, w => w.Id == id);
        Assert.Contains((await works.UiListAsync(new WorkDefinitionUiListFilter(), [], 0, 1000)).Items, w => w.Id == id);

        // A parameter that a work uses is not deleted.
        await Assert.ThrowsAsync<ReferencesFoundException>(() => sp.GetRequiredService<IRpaParameterListService>().DeleteAsync(rpaParameterId));

        // The edit drops "count" by filtering the loaded parameter list. The update must then
        // remove it from storage, leaving only "greeting".
        var edit = (await works.GetModelByIdAsync(id))!;
        edit.Description = "edited";
        edit.WorkDefinitionParams = edit.WorkDefinitionParams.Where(p => p.Name == "greeting").ToList();
        await works.UpdateAsync(edit);
        Assert.Equal("edited", (await works.GetByIdAsync(id, withoutIncludes: true))!.Description);
        Assert.Equal(["greeting"], (await works.GetParametersAsync(id)).Select(p => p.Name));

        // Mistake the code checks: an agent group that does not exist.
        await Assert.ThrowsAsync<RelatedEntityNotExistsException>(() => works.CreateAsync(model with { AgentGroupIds = [987654] }));
    }

    [Fact]
    public async Task J16_data_queue_items_go_from_draft_and_new_to_done_and_are_counted()
    {
        using var scope = master.Services.CreateScope();
        var sp = scope.ServiceProvider;
        var queues = sp.GetRequiredService<IDataQueueListService>();
        var name = Unique("dq");
        // UseUniqueStrategy is what makes the later push with the still-waiting reference r1 fail.
        var queueId = await queues.AddAsync(new DataQueueModelCreate { Name = name, Description = "j16", UseUniqueStrategy = true });
        // The edit repeats the name and the unique flag, changing only the description, which is
        // then read back.
        await queues.UpdateAsync(new DataQueueModelEdit { Id = (int)queueId, Name = name, Description = "edited", UseUniqueStrategy = true });
        Assert.Equal("edited", (await queues.GetByIdAsync(queueId)).Description);

        // Items come from the user's service, a robot (hub) and a workflow.
        var items = sp.GetRequiredService<IDataQueuesService>();
        var hub = sp.GetRequiredService<IDataQueueHubService>();
        // Priorities 0, 2 and 1 are pushed out of order, one per entry point. The dequeue below
        // can only return the priority-2 push if it picks by priority.
        var low = await items.PushElementToQueue(name, new DataQueueItemModelNew("{\"n\":1}", priority: 0, reference: "r1"));
        var high = await hub.EnqueueAsync(name, new DataQueueItemModelNew("{\"n\":2}", priority: 2, reference: "r2"), 4242);
        var other = await sp.GetRequiredService<IDataQueuesWorkflowService>().PushElementToQueueAsync(queueId, new DataQueueItemModelNew("{\"n\":3}", priority: 1, reference: "r3"));
        // Mistake the code checks: a reference already waiting in a unique queue.
        await Assert.ThrowsAsync<QueueItemCreationException>(() => items.PushElementToQueue(name, new DataQueueItemModelNew("{\"n\":4}", reference: "r1")));

        // A robot takes the highest priority first and processes it; another is cancelled and cloned.
        var taken = await hub.DequeueAsync(name, new DataQueueItemParameters(), 4242);
        // high is the priority-2 item, so the robot got it ahead of low, even though low was
        // queued first.
        Assert.Equal(high.Key, taken!.Value.Key);
        await hub.ConfirmProcessFinishAsync(new DataQueueItemConfirmModel((int)high.Key, true, OutputData: "done"), 4242);
        var queueItems = sp.GetRequiredService<IDataQueueItemsService>();
        // The cancelled item stays in the queue. Cloning it adds a fresh item with the same
        // reference r3, which is why four items are listed.
        await queueItems.CancelQueueItem(other.Key, "not needed");
        await queueItems.CloneQueueItemAsync(other.Key);
        var all = await queueItems.ListQueueItemsByQueueIdAsync(queueId);
        Assert.Equal(4, all.Count);
        // Of the four items, low (r1) and the clone of other (r3) are new; high is processed and
        // other is cancelled.
        Assert.Equal(2, all.Count(i => i.Status == QueueItemStatus.New && i.Reference is "r1" or "r3"));
        var page = await queueItems.ListAsync(new DataQueueDetailsListFilter { DataQueueId = (int)queueId }, [], 0, 3);
        // A page of three from offset zero returns three items, while Total still counts all four.
        Assert.Equal((3, 4L), (page.Items.Count, page.Total));

        // A draft gets an attachment, then becomes new with its input data.
        var draft = await items.PushDraftElementToQueue(new PushDraftQueueItemModel { QueueName = name, Data = "{\"n\":5}", Priority = 1 });
        var files = sp.GetRequiredService<IQueueItemAttachmentFileService>();
        // The attachment is stored from a stream. Downloading it gives back the content and a name
        // without its .txt extension, as the next assertion checks.
        var fileId = await files.AddFileToQueueItemAsync(draft.Key, "scan.txt", new MemoryStream(Encoding.UTF8.GetBytes("page one")));
        var (file, content) = await files.DownloadAttachmentFileAsync(draft.Key, fileId);
        Assert.Equal(("scan", "page one"), (file.Name, await new StreamReader(content).ReadToEndAsync()));
        // Leaving draft also sets the item's input data from the dictionary.
        await items.ChangeElementStatusFromDraftToNewAsync((int)draft.Key, new Dictionary<string, object> { ["amount"] = 12 });
        Assert.Equal(QueueItemStatus.New, await queueItems.GetQueueItemStatus(draft.Key));
        // Once the item is new it is no longer a draft, so a second transition is refused.
        await Assert.ThrowsAsync<BusinessLogicException>(() => items.ChangeElementStatusFromDraftToNewAsync((int)draft.Key, []));

        // With the draft now new, the queue holds five items: three new (low, the clone, the
        // draft), one processed and one cancelled. That gives the counts 3, 0, 1 and 1.
        var statistics = (await sp.GetRequiredService<IDataQueueStatisticsService>().GetStatisticsByDataQueueAsync(queueId))!;
        Assert.Equal((3, 0, 1, 1), (statistics.NewCountAllPeriod, statistics.ProcessingCountAllPeriod,
            statistics.ProcessedCountForPeriod, statistics.CanceledCountForPeriod));
        // The workflow count matches the three new items, not the five stored.
        Assert.Equal(3, await sp.GetRequiredService<IDataQueuesWorkflowService>().GetQueueItemsCountAsync(queueId));
        Assert.Equal(QueueItemStatus.Processed, await hub.GetStatusAsync(high.Key, 4242));
        Assert.Equal("done", (await queueItems.GetQueueItemAsync(high.Key)).OutputData);
        var listed = (await queues.ListAsync(new DataQueueListFilter(), [], 0, 1000)).Items.Single(q => q.Id == queueId);
        Assert.Equal(3, listed.State.NewElementsCount);
        // low is read by key through the base service, which returns its reference r1.
        Assert.Equal("r1", (await sp.GetRequiredService<IDataQueueBaseService>().GetQueueItemApiDataAsync(low.Key))!.Reference);

        // Deleting the queue also removes its items, so listing by its id is empty afterwards.
        await queues.DeleteAsync(queueId);
        Assert.Null(await queues.GetByIdAsync(queueId));
        Assert.Empty(await queueItems.ListQueueItemsByQueueIdAsync(queueId));
    }

    [Fact]
    public async Task A_robot_outside_the_access_group_of_a_data_queue_is_refused()
    {
        using var scope = master.Services.CreateScope();
        var sp = scope.ServiceProvider;
        // The access group is inserted directly, and the queue created next is bound to it, so the
        // hub calls in this test are refused.
        var group = new AccessGroup { Name = Unique("group"), CreatedBy = "test" };
        await sp.GetRequiredService<IMasterDatabaseFactory>().RunInTransactionSkipPermissionAsync(async db =>
        {
            db.Insert(group);
            await db.CommitAsync();
        }, SystemMasterUser.Create());
        var name = Unique("dq-group");
        await sp.GetRequiredService<IDataQueueListService>().AddAsync(new DataQueueModelCreate { Name = name, AccessGroupId = group.Id });
        var hub = sp.GetRequiredService<IDataQueueHubService>();

        await Assert.ThrowsAsync<UnauthorizedAccessException>(() => hub.EnqueueAsync(name, new DataQueueItemModelNew("{}"), 4242));
        // The user-side push is not refused and leaves an item waiting. The later dequeue refusal
        // therefore cannot be explained by an empty queue.
        await sp.GetRequiredService<IDataQueuesService>().PushElementToQueue(name, new DataQueueItemModelNew("{}"));
        await Assert.ThrowsAsync<UnauthorizedAccessException>(() => hub.DequeueAsync(name, new DataQueueItemParameters(), 4242));
    }

    [Fact]
    public async Task A_failed_item_of_a_queue_with_retries_comes_back_as_new_until_its_retries_are_spent()
    {
        using var scope = master.Services.CreateScope();
        var sp = scope.ServiceProvider;
        var name = Unique("dq-retry");
        // With retries on and MaxRetries at 1, a failed item is retried once, so two failed
        // attempts are needed before it stays failed.
        var queueId = await sp.GetRequiredService<IDataQueueListService>().AddAsync(new DataQueueModelCreate { Name = name, UseRetries = true, MaxRetries = 1 });
        var items = sp.GetRequiredService<IDataQueuesService>();
        var item = await items.PushElementToQueue(name, new DataQueueItemModelNew("{}"));

        // Each pass takes the same item and confirms it failed with a business error. After the
        // first pass it comes back as new; after the second it does not.
        for (var attempt = 1; attempt <= 2; attempt++)
        {
            Assert.Equal(item.Key, (await items.GetElementFromQueue(name, new DataQueueItemParameters()))!.Value.Key);
            await items.ConfirmQueueItemProcessFinish(new DataQueueItemConfirmModel((int)item.Key, false, "bad input", QueueItemErrorType.Business));
        }

        var failed = await items.GetQueueItemAsync((int)item.Key);
        // CurrentRetryNumber ends at 1, the one retry spent, and the error comment from the last
        // confirmation is kept.
        Assert.Equal((QueueItemStatus.Failed, 1, "bad input"), (failed.Status, failed.CurrentRetryNumber, failed.ErrorComment));
        // Nothing remains to take, because the only item is now failed.
        Assert.Null(await items.GetElementFromQueue(name, new DataQueueItemParameters()));
        // After the two failed confirmations, the statistics count one business error for the
        // period.
        Assert.Equal(1, (await sp.GetRequiredService<IDataQueueStatisticsService>().GetStatisticsByDataQueueAsync(queueId))!.BusinessErrorCountForPeriod);
    }

    [Fact]
    public async Task A_new_item_past_its_deadline_times_out_is_counted_and_can_be_retried()
    {
        using var scope = master.Services.CreateScope();
        var sp = scope.ServiceProvider;
        var name = Unique("dq-timeout");
        var queueId = await sp.GetRequiredService<IDataQueueListService>().AddAsync(new DataQueueModelCreate { Name = name });
        var items = sp.GetRequiredService<IDataQueuesService>();
        // The deadline is one second ahead and the wait is 1.5 seconds, so the item is past its
        // deadline before the timeout job runs.
        var item = await items.PushElementToQueue(name, new DataQueueItemModelNew("{}", deadlineDate: DateTime.UtcNow.AddSeconds(1)));
        await Task.Delay(1500);

        var quartz = await sp.GetRequiredService<Quartz.ISchedulerFactory>().GetScheduler();
        // The timeout check is a Quartz job, triggered here by its key instead of waiting for its
        // schedule. It runs asynchronously, hence the polling that follows.
        await quartz.TriggerJob(GalmeRo.BusinessLogic.QuartzJobs.BackgroundJobs.CheckQueueItemsTimeOutJob.Key);
        // Polls every 100 ms for up to 100 tries (about ten seconds) until the item is timed out.
        // The loop itself never fails; the statistics assertion does.
        for (var i = 0; i < 100 && (await items.GetQueueItemAsync((int)item.Key)).Status != QueueItemStatus.TimedOut; i++)
            await Task.Delay(100);
        var statistics = sp.GetRequiredService<IDataQueueStatisticsService>();
        Assert.Equal(1, (await statistics.GetStatisticsByDataQueueAsync(queueId))!.TimeoutCountForPeriod);

        // Mistake the code checks: a retry whose deadline has already passed.
        await Assert.ThrowsAsync<BusinessLogicException>(() => items.RetryTimedOutItem((int)item.Key, null, DateTime.UtcNow.AddHours(-1)));
        // A deadline an hour ahead is accepted and puts the item back among the new ones, giving a
        // new count of 1.
        await items.RetryTimedOutItem((int)item.Key, null, DateTime.UtcNow.AddHours(1));
        Assert.Equal(1, (await statistics.GetStatisticsByDataQueueAsync(queueId))!.NewCountAllPeriod);
    }

    [Fact]
    public async Task J17_work_queues_are_paged_edited_and_kept_while_a_work_uses_them()
    {
        using var scope = master.Services.CreateScope();
        var sp = scope.ServiceProvider;
        var queues = sp.GetRequiredService<IWorkQueuesService>();
        var ids = new List<long>();
        // Three queues are created so that paging and deletion each have their own targets.
        foreach (var n in new[] { "a", "b", "c" })
            ids.Add(await queues.CreateAsync(new WorkQueueModelNew { Name = Unique("wq-" + n), Description = n }));

        // The page of two must be full, and the total must reach four, one more than the queues
        // created here, so at least one other queue must already exist.
        var page = await queues.ListAsync(new WorkQueueListFilter(), [], 1, 2);
        Assert.Equal(2, page.Items.Count);
        Assert.True(page.Total >= 3 + 1);

        var group = new AccessGroup { Name = Unique("group"), CreatedBy = "test" };
        var factory = sp.GetRequiredService<IMasterDatabaseFactory>();
        await factory.RunInTransactionSkipPermissionAsync(async db =>
        {
            db.Insert(group);
            await db.CommitAsync();
        }, SystemMasterUser.Create());
        // The edit changes name, description, type and access group at once. The name stays unique
        // because it embeds the queue's own id.
        await queues.UpdateAsync(new WorkQueueModelEdit { Id = ids[0], Name = "renamed-" + ids[0], Description = "x", Type = WorkQueueType.Strict, AccessGroupId = group.Id });
        var edited = (await queues.GetAsync(ids[0]))!;
        Assert.Equal(("renamed-" + ids[0], WorkQueueType.Strict, group.Id), (edited.Name, edited.Type, edited.AccessGroupId));

        // A work of the second queue waits in it.
        var works = sp.GetRequiredService<IWorkDefinitionListService>();
        var workId = (await works.CreateAsync(new WorkDefinitionModel { Name = Unique("work"), ProjectId = await NewProjectAsync(sp), WorkQueueId = ids[1] }))!.Value;
        // The work item is inserted directly with status New, so the second queue has exactly one
        // waiting entry.
        var item = new WorkItem { WorkQueueId = ids[1], WorkDefinitionId = workId, WorkStatus = WorkStatus.New, CreationTime = DateTime.UtcNow };
        await factory.RunInTransactionSkipPermissionAsync(async db =>
        {
            db.Insert(item);
            await db.CommitAsync();
        }, SystemMasterUser.Create());
        // Listing by New and Processing returns that entry as a pair of work definition id and
        // item id, both nullable ints. Listing by Succeed returns nothing.
        var waiting = (await queues.ListTaskQueueItemsByStatusesAsync((int)ids[1], [TaskQueueItemStatus.New, TaskQueueItemStatus.Processing])).ToList();
        Assert.Equal([((int?)workId, (int?)item.Id)], waiting.Select(w => (w.TaskId, w.TaskQueueItemId)));
        Assert.Empty(await queues.ListTaskQueueItemsByStatusesAsync((int)ids[1], [TaskQueueItemStatus.Succeed]));

        // Mistake the code checks: deleting a queue a work definition still uses.
        await Assert.ThrowsAsync<ReferencesFoundException>(() => queues.DeleteAsync(ids[1]));
        // The third queue has no work definition, so it deletes, while the second survives its
        // refused delete.
        await queues.DeleteAsync(ids[2]);
        Assert.Null(await queues.GetAsync(ids[2]));
        Assert.NotNull(await queues.GetAsync(ids[1]));
    }

    [Fact]
    public async Task J19_a_cron_scheduler_is_described_and_fires_its_work_through_quartz()
    {
        using var scope = master.Services.CreateScope();
        var sp = scope.ServiceProvider;
        var types = sp.GetRequiredService<IScheduleTypeService>();
        // Quartz cron fields start with seconds: "0/1 * * * * ?" fires every second from second 0,
        // and "0 30 9 * * ?" fires daily at 09:30.
        var everySecond = await types.AddAsync(new ScheduleDefinitionModelCreate { Name = Unique("each-second"), ScheduleMode = ScheduleMode.Cron, CronExpression = "0/1 * * * * ?" });
        var daily = await types.AddAsync(new ScheduleDefinitionModelCreate { Name = Unique("daily"), ScheduleMode = ScheduleMode.Cron, CronExpression = "0 30 9 * * ?" });
        // Listing with "en" fills ExecutionTime with a description of each type's schedule. For
        // the daily type it contains 9:30.
        var described = (await types.ListAsync(new ScheduleDefinitionListFilter(), null, 0, 1000, "en")).Items;
        Assert.All(described.Where(t => t.Id == everySecond || t.Id == daily), t => Assert.False(string.IsNullOrEmpty(t.ExecutionTime)));
        Assert.Contains("9:30", described.Single(t => t.Id == daily).ExecutionTime);
        Assert.Contains(await types.FindByModeAsync(ScheduleTypeMode.Cron), p => p.Id == everySecond);

        var works = sp.GetRequiredService<IWorkDefinitionListService>();
        var workId = (await works.CreateAsync(new WorkDefinitionModel { Name = Unique("work"), ProjectId = await NewProjectAsync(sp), WorkQueueId = 1 }))!.Value;
        var schedulers = sp.GetRequiredService<ISchedulerListService>();
        // An active scheduler gets a Quartz job under the key SchedulerJob.GetJobKey builds from
        // its id. The listener and the existence check below use that key.
        var schedulerId = await schedulers.CreateAsync(new SchedulerModelCreate { ScheduleDefinitionId = (int)everySecond, WorkDefinitionId = workId, IsActive = true });
        Assert.Equal(workId, (await schedulers.GetByIdAsync(schedulerId))!.WorkDefinitionId);
        Assert.Contains(await sp.GetRequiredService<ISchedulerService>().GetByTypeAsync(everySecond), s => s.Id == schedulerId);
        var listed = (await schedulers.ListAsync(new SchedulerListFilter(), null, 0, 1000)).Items.Single(s => s.Id == schedulerId);
        Assert.Equal(workId, listed.WorkDefinition!.Id);
        // An active scheduler on the every-second type must already have a next execution time.
        Assert.NotNull(listed.NextExecutionTime);

        // The cron trigger fires the scheduler's job, which asks to start the work and ends without error
        // (no agent can take the work here, so the start is refused).
        var quartz = await sp.GetRequiredService<Quartz.ISchedulerFactory>().GetScheduler();
        // The listener is attached after the job exists, but with a one-second trigger the next
        // run comes well within the ten-second wait. WaitAsync throws a TimeoutException if no run
        // happens, and a null result means the run ended without a JobExecutionException.
        var listener = new JobRunListener();
        quartz.ListenerManager.AddJobListener(listener, Quartz.Impl.Matchers.KeyMatcher<Quartz.JobKey>.KeyEquals(SchedulerJob.GetJobKey(schedulerId)));
        Assert.Null(await listener.Executed.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        // Removing the listener by its unique name keeps it off the shared scheduler.
        quartz.ListenerManager.RemoveJobListener(listener.Name);

        var edit = (await schedulers.GetByIdAsync(schedulerId))!;
        edit.IsActive = false;
        // Turning the scheduler off removes its Quartz job, so the key no longer exists.
        await schedulers.UpdateAsync(edit);
        Assert.False(await quartz.CheckExists(SchedulerJob.GetJobKey(schedulerId)));

        // The work cannot be deleted while the scheduler uses it.
        Assert.Contains(schedulerId, (await works.DeleteByIdAsync(workId)).Schedulers.Keys);
        // DeleteByIdAsync returns the blocking dependencies instead of throwing. Once the
        // scheduler is gone, the second call reports none and the work disappears from the list.
        await schedulers.DeleteAsync(schedulerId);
        Assert.False((await works.DeleteByIdAsync(workId)).HasAnyDependencies);
        Assert.DoesNotContain(await works.ListAllWorkDefinitionsAsync(), p => p.Id == workId);

        // Mistake the code checks: a schedule type that does not exist.
        await Assert.ThrowsAsync<ItemNotFoundException>(() => schedulers.CreateAsync(new SchedulerModelCreate { ScheduleDefinitionId = 987654, WorkDefinitionId = workId }));
    }

    [Fact]
    public async Task A_calendar_scheduler_is_planned_for_its_next_listed_day_at_the_start_time_of_its_author()
    {
        using var scope = master.Services.CreateScope();
        var sp = scope.ServiceProvider;
        // The target day is two days after today in UTC.
        var day = DateOnly.FromDateTime(DateTime.UtcNow).AddDays(2);
        // CalendarData lists a past day, a later day and the target day out of order. The trigger
        // must therefore pick the earliest date still ahead, not the first or last in the string.
        var typeId = await sp.GetRequiredService<IScheduleTypeService>().AddAsync(new ScheduleDefinitionModelCreate
        {
            Name = Unique("calendar"), ScheduleMode = ScheduleMode.Calendar, CalendarStartTimes = "10:00",
            CalendarData = $"{day.AddDays(-4):yyyy-MM-dd};{day.AddDays(3):yyyy-MM-dd};{day:yyyy-MM-dd}"
        });
        var workId = (await sp.GetRequiredService<IWorkDefinitionListService>()
            .CreateAsync(new WorkDefinitionModel { Name = Unique("work"), ProjectId = await NewProjectAsync(sp), WorkQueueId = 1 }))!.Value;

        // AuthorTimeZoneOffset 3 shifts the 10:00 start time: 10:00 at UTC+3 is 07:00 UTC, the
        // fire time expected below.
        var schedulerId = await sp.GetRequiredService<ISchedulerListService>().CreateAsync(
            new SchedulerModelCreate { ScheduleDefinitionId = (int)typeId, WorkDefinitionId = workId, AuthorTimeZoneOffset = 3, IsActive = true });

        var quartz = await sp.GetRequiredService<Quartz.ISchedulerFactory>().GetScheduler();
        // The calendar scheduler's job carries exactly one trigger.
        var trigger = (await quartz.GetTriggersOfJob(SchedulerJob.GetJobKey(schedulerId))).Single();
        Assert.Equal(new DateTimeOffset(day.ToDateTime(new TimeOnly(7, 0)), TimeSpan.Zero), trigger.GetNextFireTimeUtc());
        // Removing the job keeps this scheduler from firing later on the shared Quartz instance.
        await sp.GetRequiredService<ISchedulerService>().RemoveJobAsync(schedulerId);
    }

    /// <summary>
    /// Bridges Quartz's job-listener callbacks to a task the test can await. Only the completion of
    /// a run matters, so the other two callbacks do nothing.
    /// </summary>
    private sealed class JobRunListener : Quartz.IJobListener
    {
        /// <summary>
        /// Continuations run asynchronously, so the awaiting test does not resume inline on the
        /// Quartz thread inside JobWasExecuted.
        /// </summary>
        public TaskCompletionSource<Quartz.JobExecutionException?> Executed { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);
        /// <summary>
        /// Quartz tells listeners apart by name, so a fresh GUID keeps this one distinct and lets
        /// it be removed by name.
        /// </summary>
        public string Name { get; } = Guid.NewGuid().ToString();
        public Task JobToBeExecuted(Quartz.IJobExecutionContext context, CancellationToken cancellationToken = default) => Task.CompletedTask;
        public Task JobExecutionVetoed(Quartz.IJobExecutionContext context, CancellationToken cancellationToken = default) => Task.CompletedTask;

        public Task JobWasExecuted(Quartz.IJobExecutionContext context, Quartz.JobExecutionException? jobException, CancellationToken cancellationToken = default)
        {
            // TrySetResult keeps only the first run's outcome. The every-second trigger can call
            // this again before the listener is removed, and those later calls are ignored rather
            // than throwing.
            Executed.TrySetResult(jobException);
            return Task.CompletedTask;
        }
    }
}
