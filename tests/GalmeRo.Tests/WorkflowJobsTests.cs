/*
 * Integration tests that run the workflow services against the shared master fixture. They cover
 * four areas: the life of a schema (create, check access, list, edit, delete), runs that branch on
 * conditions, gateways and error ports, a blocking plug-in step that pauses and is then resumed or
 * stopped, and the migrator that rewrites stored schemas. A last test has a scheduled job read a
 * confirmation reply from an IMAP inbox. Small helpers build activity models and connections,
 * insert entities as the system user, and read back parameter references and run history with
 * logs. Each test adds a random eight-character suffix to its names so its rows stand apart from
 * others in the shared database.
 */
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Common;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.Exceptions;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Filters.Models.Filters.Workflows;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels.Lists;
using GalmeRo.EventHandling.Abstractions.Models.Messages;
using GalmeRo.EventHandling.Abstractions.Services.Internal;
using GalmeRo.Workflows.Activities;
using GalmeRo.Workflows.Activities.Gateways;
using GalmeRo.Workflows.Contracts.Models.Activitites;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Contracts.Models.Schemas;
using GalmeRo.Common.Enums;
using GalmeRo.Workflows.Core.Data.Models;
using GalmeRo.Workflows.Core.Data.Serializers;
using GalmeRo.Workflows.Core.Models.State;
using GalmeRo.Workflows.Core.Exceptions;
using GalmeRo.Workflows.Core.Workflows;
using GalmeRo.Workflows.Services.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using static GalmeRo.Workflows.Contracts.Models.Parameters.ActivityParameter;

namespace GalmeRo.Tests;

/// <summary>
/// All tests share the MasterFixture of the MasterCollection, so they use one service provider and
/// one database; as an xUnit collection, they do not run in parallel with other classes in it.
/// </summary>
[Collection(nameof(MasterCollection))]
public class WorkflowJobsTests(MasterFixture master)
{
    /// <summary>
    /// Gives each activity a fresh Guid and sets UniqueName to the full type name of T, which is
    /// how a schema names its step type. The parameters are copied into a new list owned by the
    /// model.
    /// </summary>
    private static ActivityModel Activity<T>(string name, params ActivityParameter[] parameters) =>
        new() { Id = Guid.NewGuid(), Name = name, UniqueName = typeof(T).FullName!, Parameters = [.. parameters] };

    /// <summary>
    /// Links activities by id only. The port picks the outgoing branch (Out, Then, Else or Failed),
    /// and every connection built here enters the target at InLeft.
    /// </summary>
    private static ActivityConnectionModel Connect(ActivityModel from, ActivityModel to, PortOutcomes port = PortOutcomes.Out) =>
        new(from.Id, to.Id) { SourcePort = port.ToString(), TargetPort = PortOutcomes.InLeft.ToString() };

    /// <summary>
    /// Inserts and commits inside one transaction that skips permission checks as the system user.
    /// Callers read Id from the returned object, so they rely on the commit filling in the
    /// generated key on that same instance.
    /// </summary>
    private async Task<T> InsertAsync<T>(T entity) where T : class
    {
        var factory = master.Services.GetRequiredService<IMasterDatabaseFactory>();
        await factory.RunInTransactionSkipPermissionAsync(async db =>
        {
            db.Insert(entity);
            await db.CommitAsync();
        }, SystemMasterUser.Create());
        return entity;
    }

    /// <summary>
    /// Reads the reference rows stored for one schema. Tests compare their ParameterSourceId values
    /// to see which queue or mail account ids the schema currently points at.
    /// </summary>
    private async Task<List<WorkflowParameterSourceReference>> ReferencesAsync(long schemaId) =>
        await master.Services.GetRequiredService<IMasterDatabaseFactory>().QueryAsync<WorkflowParameterSourceReference, List<WorkflowParameterSourceReference>>(
            async q => await q.Where(x => x.WorkflowSchemaId == schemaId).ToListAsync(), null, SystemMasterUser.Create());

    /// <summary>
    /// Follows one schema from creation through access checks, listing and a refused edit, then an
    /// accepted edit and deletion, with a second, empty schema as a bystander.
    /// </summary>
    [Fact]
    public async Task J28_schemas_are_created_checked_for_access_listed_edited_and_deleted()
    {
        using var scope = master.Services.CreateScope();
        var schemas = scope.ServiceProvider.GetRequiredService<IWorkflowSchemaService>();
        var references = scope.ServiceProvider.GetRequiredService<IWorkflowReferenceService>();
        var tag = Guid.NewGuid().ToString("N")[..8];
        var own = await InsertAsync(new AccessGroup { Name = "own-" + tag, CreatedBy = "test" });
        var other = await InsertAsync(new AccessGroup { Name = "other-" + tag, CreatedBy = "test" });
        // The open queue has no access group, so it passes the check for own. The foreign queue
        // belongs to other and is the single violation expected below.
        var open = await InsertAsync(new WorkQueue { Name = "open-" + tag, Description = "", CreatedBy = "test" });
        var foreign = await InsertAsync(new WorkQueue { Name = "foreign-" + tag, Description = "", CreatedBy = "test", AccessGroupId = other.Id });

        var start = Activity<StartActivity>("Start");
        // The selector and the multisource parameter each point at a queue, one by a typed value
        // and one by an id string. The secure text should come back changed on read.
        var push = Activity<PushQueueElementActivity>("Push",
            new SelectorParameter<SelectorData.LongData>("WorkQueueId", true, ParameterSourceTypes.WorkQueue, false) { Id = Guid.NewGuid(), Value = new(open.Id) },
            new MultisourceParameter("TargetQueue", true, ParameterSourceTypes.WorkQueue, false) { Id = Guid.NewGuid(), Value = foreign.Id.ToString() },
            new SecureTextParameter("Token", false) { Id = Guid.NewGuid(), Value = "plain-secret" },
            // A mention of user input is no reference and is left as it is.
            new AdvancedTextParameter("Note", false) { Id = Guid.NewGuid(), Value = "<p><span class=\"mention\" data-source-type=\"1\" data-id=\"x\" data-value=\"Who\"><span>Who</span></span></p>" });
        var sequence = new ActivitySequenceModel { Activities = [start, push], Connections = [Connect(start, push)] };
        // The empty schema goes into the other group, so the listing for own should not show it,
        // and it must survive deleting the first schema.
        var id = await schemas.CreateAsync(new WorkflowSchemaModelCreate { Name = "wf-" + tag, Description = "d", AccessGroupId = own.Id, ActivitySequence = sequence });
        var emptyId = await schemas.CreateEmptyAsync("empty-" + tag, "", other.Id);

        var stored = await schemas.GetByIdAsync(id);
        var storedPush = stored.ActivitySequence.Activities.Single(a => a.Name == "Push");
        Assert.Equal(open.Id, ((SelectorParameter<SelectorData.LongData>)storedPush.Parameters[0]).Value!.Value);
        Assert.Equal(foreign.Id.ToString(), ((MultisourceParameter)storedPush.Parameters[1]).Value);
        Assert.NotEqual("plain-secret", ((SecureTextParameter)storedPush.Parameters[2]).Value);
        // Exactly the two queue ids are expected as references, which shows both selector and
        // multisource values are tracked while the mention in the note adds none.
        Assert.Equal(new[] { open.Id, foreign.Id }.Order(), (await ReferencesAsync(id)).Select(r => r.ParameterSourceId).Order());
        // An empty schema is expected to hold one activity, the start step.
        Assert.Equal(typeof(StartActivity).FullName, (await schemas.GetByIdAsync(emptyId)).ActivitySequence.Activities.Single().UniqueName);

        // Only the queue of another access group is refused, and a run is refused for it.
        var violations = await references.ValidateAccessGroupsAsync(stored.ActivitySequence, own.Id, CancellationToken.None);
        Assert.Equal("TargetQueue", Assert.Single(violations).ParameterName);
        await Assert.ThrowsAsync<WorkflowStartingException>(() => scope.ServiceProvider.GetRequiredService<IWorkflowService>()
            .RunWorkflowAsync(id, WorkflowStartTypes.Manually, [], CancellationToken.None));

        var lists = scope.ServiceProvider.GetRequiredService<IWorkflowListService>();
        // Listing by the own group returns only this schema's title, not the empty one filed under
        // other.
        Assert.Equal(["wf-" + tag], (await lists.ListAllWorkflowsAsync(own.Id)).Select(x => x.Title));

        // An edit whose condition reads a result no activity produces is refused and changes nothing.
        var badCondition = Activity<ConditionActivity>("If",
            new ConditionParameter("c", true, new ActivityResultParameter { ActivityId = push.Id, ResultName = "Missing" }) { Id = Guid.NewGuid() });
        // This update has no connections and adds a condition on a result Push does not declare.
        // It is expected to throw, and the unchanged name read back proves nothing was saved.
        var update = new WorkflowSchemaModelUpdate
        {
            Id = id, Name = "wf2-" + tag, Description = "d", AccessGroupId = own.Id,
            ActivitySequence = new ActivitySequenceModel { Activities = [start, push, badCondition] }
        };
        await Assert.ThrowsAsync<WorkflowBuildingException>(() => schemas.UpdateAsync(update));
        Assert.Equal("wf-" + tag, (await schemas.GetByIdAsync(id)).Name);

        // Removing TargetQueue at index 1 of the stored copy moves the secure token to index 1,
        // which the check below reads. The update object keeps its new name and is resent with
        // this sequence.
        storedPush.Parameters.RemoveAt(1);
        update.ActivitySequence = stored.ActivitySequence;
        await schemas.UpdateAsync(update);
        var edited = await schemas.GetByIdAsync(id);
        Assert.Equal("wf2-" + tag, edited.Name);
        // The token is sent back as the stored, already changed value, and the edit must leave it
        // exactly equal.
        Assert.Equal(((SecureTextParameter)storedPush.Parameters[1]).Value,
            ((SecureTextParameter)edited.ActivitySequence.Activities.Single(a => a.Name == "Push").Parameters[1]).Value);
        // References are rebuilt from the edited sequence, so only the open queue remains and the
        // access check now finds no violation.
        Assert.Equal([open.Id], (await ReferencesAsync(id)).Select(r => r.ParameterSourceId));
        Assert.Empty(await references.ValidateAccessGroupsAsync(edited.ActivitySequence, own.Id, CancellationToken.None));

        // Deleting through the list service must remove the schema and its reference rows, while
        // the empty schema stays.
        await lists.DeleteByIdAsync(id);
        Assert.False(await schemas.CheckIfExistsAsync(id));
        await Assert.ThrowsAsync<ItemNotFoundException>(() => schemas.GetBaseInfoByIdAsync(id));
        Assert.Empty(await ReferencesAsync(id));
        Assert.True(await schemas.CheckIfExistsAsync(emptyId));
    }

    /// <summary>
    /// Lists up to 50 history entries for a schema, then the logs of the instance of the first
    /// entry. The stop test expects its canceled later run before the succeeded one, so the first
    /// entry is taken to be the newest run. It throws if the schema has no history yet.
    /// </summary>
    private async Task<(List<WorkflowHistoryListItem> History, List<WorkflowLogListItem> Logs)> ReadRunAsync(IServiceProvider services, long schemaId)
    {
        var history = (await services.GetRequiredService<IWorkflowHistoryListService>()
            .ListAsync(new WorkflowHistoryListFilter { WorkflowSchemaId = schemaId }, [], 0, 50)).Items.ToList();
        var logs = (await services.GetRequiredService<IWorkflowLogListService>()
            .ListAsync(new WorkflowLogListFilter { WorkflowInstanceId = history[0].WorkflowInstanceId }, [], 0, 50)).Items.ToList();
        return (history, logs);
    }

    /// <summary>
    /// Builds a run of Start, Count, a condition with Then and Else branches joined at a merge
    /// gateway, and a Parse step whose Failed port leads to Recover. Three schemas show which steps
    /// run and the run status.
    /// </summary>
    [Fact]
    public async Task J29_a_run_follows_the_condition_and_gateway_takes_the_error_port_and_is_logged()
    {
        using var scope = master.Services.CreateScope();
        var tag = Guid.NewGuid().ToString("N")[..8];
        var start = Activity<StartActivity>("Start");
        var counter = Activity<CounterActivity>("Count");
        var condition = Activity<ConditionActivity>("If",
            new ConditionParameter("c", true, new ActivityResultParameter { ActivityId = counter.Id, ResultName = "Count" }) { Id = Guid.NewGuid(), ComparisonValue = "1" });
        var then = Activity<WaitActivity>("Then", new PlainNumberParameter("WaitingTime", true, 1) { Id = Guid.NewGuid() });
        var otherwise = Activity<WaitActivity>("Else", new PlainNumberParameter("WaitingTime", true, 1) { Id = Guid.NewGuid() });
        var merge = Activity<MergeGateway>("Merge");
        // Feeds the counter's Count result to the parse step. The run log expects this to fail
        // with a JsonSerializationException, which sends control out of the Failed port.
        var parse = Activity<ParseDictionaryActivity>("Parse",
            new SelectorParameter<SelectorData.ActivityResultParameterData>("TargetActivity", true, ParameterSourceTypes.ActivityResult, false)
            { Id = Guid.NewGuid(), Value = new(new ActivityResultParameter { ActivityId = counter.Id, ResultName = "Count" }) });
        var parsed = Activity<WaitActivity>("Parsed", new PlainNumberParameter("WaitingTime", true, 1) { Id = Guid.NewGuid() });
        var recover = Activity<WaitActivity>("Recover", new PlainNumberParameter("WaitingTime", true, 1) { Id = Guid.NewGuid() });
        var sequence = new ActivitySequenceModel
        {
            Activities = [start, counter, condition, then, otherwise, merge, parse, parsed, recover],
            Connections =
            [
                Connect(start, counter), Connect(counter, condition), Connect(condition, then, PortOutcomes.Then),
                Connect(condition, otherwise, PortOutcomes.Else), Connect(then, merge), Connect(otherwise, merge), Connect(merge, parse),
                Connect(parse, parsed), Connect(parse, recover, PortOutcomes.Failed)
            ],
            Parameters = [new PlainTextParameter("Who", false) { Id = Guid.NewGuid(), Value = "default" }]
        };
        var id = await scope.ServiceProvider.GetRequiredService<IWorkflowSchemaService>()
            .CreateAsync(new WorkflowSchemaModelCreate { Name = "run-" + tag, Description = "", ActivitySequence = sequence });
        var workflows = scope.ServiceProvider.GetRequiredService<IWorkflowService>();

        // An input parameter of another type than the schema defines is refused before anything runs.
        await Assert.ThrowsAsync<WorkflowStartingException>(() =>
            workflows.RunWorkflowAsync(id, WorkflowStartTypes.Api, [new PlainNumberParameter("Who", false) { Value = 5 }], CancellationToken.None));
        // Runs with a text value for Who, matching the schema, so this start is accepted.
        await workflows.RunWorkflowAsync(id, WorkflowStartTypes.Api, [new PlainTextParameter("Who", false) { Value = "api" }], CancellationToken.None);

        var (history, logs) = await ReadRunAsync(scope.ServiceProvider, id);
        Assert.Equal(ProcessStatus.Succeed, Assert.Single(history).Status);
        // The gateway itself runs no step and writes no log; the step behind it ran once.
        Assert.Equal(["Count", "If", "Parse", "Recover", "Start", "Then"], logs.Select(l => l.ActivityName).Order());
        Assert.Contains("JsonSerializationException", logs.Single(l => l.ActivityName == "Parse").Comment);
        // Every logged step, including the failed Parse, must have an end time.
        Assert.All(logs, l => Assert.NotNull(l.EndTime));

        // Without a connection from its error port the same failure fails the run.
        sequence.Connections.RemoveAll(x => x.SourceId == parse.Id && x.SourcePort == nameof(PortOutcomes.Failed));
        var strict = await scope.ServiceProvider.GetRequiredService<IWorkflowSchemaService>()
            .CreateAsync(new WorkflowSchemaModelCreate { Name = "strict-" + tag, Description = "", ActivitySequence = sequence });
        await workflows.RunWorkflowAsync(strict, WorkflowStartTypes.Api, [], CancellationToken.None);
        (history, logs) = await ReadRunAsync(scope.ServiceProvider, strict);
        Assert.Equal(ProcessStatus.Failed, Assert.Single(history).Status);
        Assert.DoesNotContain(logs, l => l.ActivityName is "Parsed" or "Recover");

        // A condition that cannot compare its values fails the run and takes neither branch.
        var unclear = Activity<ConditionActivity>("If",
            new ConditionParameter("c", true, new ActivityResultParameter { ActivityId = counter.Id, ResultName = "Count" })
            { Id = Guid.NewGuid(), Operator = ComparisonOperators.MoreThan, ComparisonValue = "many" });
        // Reuses the start, counter and branch models, with their ids, in a third schema with no
        // gateway or parse step.
        var unclearId = await scope.ServiceProvider.GetRequiredService<IWorkflowSchemaService>().CreateAsync(new WorkflowSchemaModelCreate
        {
            Name = "unclear-" + tag, Description = "", ActivitySequence = new ActivitySequenceModel
            {
                Activities = [start, counter, unclear, then, otherwise],
                Connections = [Connect(start, counter), Connect(counter, unclear), Connect(unclear, then, PortOutcomes.Then), Connect(unclear, otherwise, PortOutcomes.Else)]
            }
        });
        await workflows.RunWorkflowAsync(unclearId, WorkflowStartTypes.Api, [], CancellationToken.None);
        (history, logs) = await ReadRunAsync(scope.ServiceProvider, unclearId);
        Assert.Equal(ProcessStatus.Failed, Assert.Single(history).Status);
        Assert.DoesNotContain(logs, l => l.ActivityName is "Then" or "Else");
    }

    /// <summary>
    /// Loads a plug-in step from the CustomActivities folder. It then shows the step pausing a run,
    /// a published message resuming it, and a stop cancelling a second paused run.
    /// </summary>
    [Fact]
    public async Task J29_an_awaiting_plug_in_step_resumes_on_the_ready_message_and_a_stop_cancels_the_next_run()
    {
        // The folder sits under the test base directory. The test assembly itself is copied there
        // as the plug-in, so AwaitAnswerActivity is found in it; a text file named broken.dll
        // stands beside it.
        var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CustomActivities");
        Directory.CreateDirectory(folder);
        var plugIn = Path.Combine(folder, "GalmeRo.Tests.dll");
        var broken = Path.Combine(folder, "broken.dll");
        File.Copy(typeof(AwaitAnswerActivity).Assembly.Location, plugIn, true);
        await File.WriteAllTextAsync(broken, "not an assembly");
        try
        {
            using var scope = master.Services.CreateScope();
            // The broken file is expected in FailedAssemblies. The copied assembly yields exactly
            // one activity type, AwaitAnswerActivity.
            var loaded = scope.ServiceProvider.GetRequiredService<ICustomActivitiesLoader>().LoadActivitiesFromAssemblies();
            Assert.Equal([broken], loaded.FailedAssemblies);
            Assert.Equal([typeof(AwaitAnswerActivity).FullName], loaded.SuccessfullyLoadedActivities[plugIn].Select(t => t.FullName));
            var workflows = scope.ServiceProvider.GetRequiredService<IWorkflowService>();
            // Registers the loaded plug-in types with the workflow service before a schema using
            // AwaitAnswerActivity is created and run.
            workflows.RegisterCustomActivities();

            var start = Activity<StartActivity>("Start");
            var wait = Activity<AwaitAnswerActivity>("Ask");
            var condition = Activity<ConditionActivity>("If",
                new ConditionParameter("c", true, new ActivityResultParameter { ActivityId = wait.Id, ResultName = "Answer" }) { Id = Guid.NewGuid(), ComparisonValue = "yes" });
            var approved = Activity<WaitActivity>("Approved", new PlainNumberParameter("WaitingTime", true, 1) { Id = Guid.NewGuid() });
            var rejected = Activity<WaitActivity>("Rejected", new PlainNumberParameter("WaitingTime", true, 1) { Id = Guid.NewGuid() });
            var sequence = new ActivitySequenceModel
            {
                Activities = [start, wait, condition, approved, rejected],
                Connections = [Connect(start, wait), Connect(wait, condition), Connect(condition, approved, PortOutcomes.Then), Connect(condition, rejected, PortOutcomes.Else)]
            };
            var id = await scope.ServiceProvider.GetRequiredService<IWorkflowSchemaService>()
                .CreateAsync(new WorkflowSchemaModelCreate { Name = "await-" + Guid.NewGuid().ToString("N")[..8], Description = "", ActivitySequence = sequence });
            var awaiting = scope.ServiceProvider.GetRequiredService<IWorkflowAwaitingStateService>();

            // Another run before it must not take the resume message of this one.
            var plainId = await scope.ServiceProvider.GetRequiredService<IWorkflowSchemaService>().CreateEmptyAsync("plain", "", null);
            // The plain schema holds only a start step and runs to the end before the awaiting run
            // begins.
            await workflows.RunWorkflowAsync(plainId, WorkflowStartTypes.Manually, [], CancellationToken.None);
            // The run stops at Ask. Exactly one awaiting state must exist for this schema,
            // pointing at Ask, and the run history must still be in progress.
            await workflows.RunWorkflowAsync(id, WorkflowStartTypes.Manually, [], CancellationToken.None);
            var state = Assert.Single((await awaiting.ListCurrentAwaitingStatesAsync()).Where(x => x.WorkflowSchemaId == id));
            Assert.Equal(wait.Id, state.ActivityId);
            Assert.Equal(ProcessStatus.InProgress, (await ReadRunAsync(scope.ServiceProvider, id)).History.Single().Status);

            // The message carries the schema id, the waiting instance, the Ask step and "yes",
            // which the condition compares with "yes". The test reads history right after the
            // await, so it expects the resumed run to be finished by then, taking the Approved
            // branch.
            await master.Services.GetRequiredService<InternalEventObservable<WorkflowReadyToResumeMessage>>()
                .PublishAsync(new WorkflowReadyToResumeMessage(id, state.WorkflowInstanceId, wait.Id, "yes"));

            var (history, logs) = await ReadRunAsync(scope.ServiceProvider, id);
            Assert.Equal(ProcessStatus.Succeed, history.Single().Status);
            Assert.Equal(["Approved", "Ask", "If", "Start"], logs.Select(l => l.ActivityName).Order());
            Assert.DoesNotContain(await awaiting.ListCurrentAwaitingStatesAsync(), x => x.WorkflowSchemaId == id);

            // The next run waits again; stopping it cancels the run and drops its awaiting state.
            await workflows.RunWorkflowAsync(id, WorkflowStartTypes.Manually, [], CancellationToken.None);
            // Stops the second run while it waits. History then lists it as Canceled ahead of the
            // earlier succeeded run, and no awaiting state of the schema remains.
            await workflows.StopWorkflowAsync(id);
            history = (await ReadRunAsync(scope.ServiceProvider, id)).History;
            Assert.Equal([ProcessStatus.Canceled, ProcessStatus.Succeed], history.Select(h => h.Status));
            Assert.DoesNotContain(await awaiting.ListCurrentAwaitingStatesAsync(), x => x.WorkflowSchemaId == id);
        }
        finally
        {
            // Removes both files whether or not the test passed, so the next load of the folder
            // sees neither.
            File.Delete(plugIn);
            File.Delete(broken);
        }
    }

    /// <summary>
    /// Inserts raw schemas in an older JSON shape and checks what the two migration steps make of
    /// them. The first converts typed parameters; the second adds a sender account to mail steps.
    /// </summary>
    [Fact]
    public async Task J30_the_migrator_converts_30_schemas_to_typed_parameters_and_gives_31_mail_steps_a_sender_account()
    {
        using var scope = master.Services.CreateScope();
        var schemas = scope.ServiceProvider.GetRequiredService<IWorkflowSchemaService>();
        var migrator = scope.ServiceProvider.GetRequiredService<IWorkflowMigrator>();
        // Ids for the start, wait and condition steps, so the converted schema can be matched back
        // to them.
        Guid s = Guid.NewGuid(), w = Guid.NewGuid(), c = Guid.NewGuid();
        // Builds the old shape: steps named by a Type word, parameter values as strings, and a
        // condition packed as "step id:result:operator:value". For example, "{w}:Count:MoreThan:3"
        // must become a ConditionParameter on w's Count with MoreThan and "3".
        string V30(string conditionType) => $$"""
            {"Activities":[
              {"Id":"{{s}}","Name":"Start","Type":"Start","Parameters":[]},
              {"Id":"{{w}}","Name":"Wait","Type":"Wait","Parameters":[{"Name":"WaitingTime","Value":"5"}]},
              {"Id":"{{c}}","Name":"If","Type":"{{conditionType}}","Parameters":[{"Name":"c1","ValueSourceType":"Comparison","Value":"{{w}}:Count:MoreThan:3"}]}],
             "Connections":[{"Id":"{{Guid.NewGuid()}}","SourceId":"{{s}}","SourcePort":"Out","TargetId":"{{w}}","TargetPort":"InLeft"}]}
            """;
        // Stores the JSON directly with a null Version, optionally marked deleted, bypassing the
        // schema service.
        async Task<long> Insert30Async(string name, string schema, bool deleted = false) =>
            (await InsertAsync(new WorkflowSchema(new WorkflowSchemaModelCreate { Name = name, Description = "" }) { Schema = schema, Version = null, IsDeleted = deleted })).Id;
        var good = await Insert30Async("v30", V30("Condition"));
        var unknown = await Insert30Async("v30-unknown", V30("Custom"));
        var deleted = await Insert30Async("v30-deleted", V30("Condition"), true);

        // Migration to 31 is expected to convert only the good schema: the string "5" becomes a
        // number parameter, and the start-to-wait connection keeps its ids.
        await migrator.MigrateAll_30_31Async();

        var converted = (await schemas.GetByIdAsync(good)).ActivitySequence;
        Assert.Equal([typeof(StartActivity).FullName, typeof(WaitActivity).FullName, typeof(ConditionActivity).FullName], converted.Activities.Select(a => a.UniqueName));
        Assert.Equal(5, Assert.IsType<PlainNumberParameter>(Assert.Single(converted.Activities[1].Parameters)).Value);
        var comparison = Assert.IsType<ConditionParameter>(Assert.Single(converted.Activities[2].Parameters));
        Assert.Equal((w, "Count", ComparisonOperators.MoreThan, "3"), (comparison.ActivityResult!.ActivityId, comparison.ActivityResult.ResultName, comparison.Operator, comparison.ComparisonValue));
        Assert.Equal((s, w), (converted.Connections.Single().SourceId, converted.Connections.Single().TargetId));
        // A schema with a step type the converter does not know, and a deleted one, stay as they were.
        var factory = master.Services.GetRequiredService<IMasterDatabaseFactory>();
        var left = await factory.QueryAsync<WorkflowSchema, List<WorkflowSchema>>(
            async q => await q.Where(x => x.Id == unknown || x.Id == deleted).ToListAsync(), null, SystemMasterUser.Create());
        // The schema with the unknown Custom step and the deleted one keep a null Version, so
        // neither was rewritten.
        Assert.All(left, x => Assert.Null(x.Version));

        // Three accounts: first, last, and one flagged IsDefault that is inserted after last.
        var first = await InsertAsync(new MailAccountSettings { Name = "first", Email = "first@localhost" });
        var last = await InsertAsync(new MailAccountSettings { Name = "last", Email = "last@localhost" });
        await InsertAsync(new MailAccountSettings { Name = "default", Email = "default@localhost", IsDefault = true });
        // The send step has no sender parameter, while the confirmation step already names the
        // first account.
        var send = Activity<SendEmailActivity>("Send", new PlainTextParameter("RecipientEmail", true) { Id = Guid.NewGuid(), Value = "to@localhost" });
        var confirm = Activity<ConfirmationActivity>("Confirm",
            new SelectorParameter<SelectorData.LongData>("SenderMailAccountId", true, ParameterSourceTypes.MailAccount, false) { Id = Guid.NewGuid(), Value = new(first.Id) });
        var mail = await schemas.CreateAsync(new WorkflowSchemaModelCreate
        {
            Name = "v31", Description = "", ActivitySequence = new ActivitySequenceModel { Activities = [Activity<StartActivity>("Start"), send, confirm] }
        });

        // Migration to 32 must put a SenderMailAccountId parameter first on the send step set to
        // the account named last, not first nor the IsDefault one. Confirm keeps first, and both
        // ids become references.
        await migrator.MigrateAll_31_32Async();

        var migrated = (await schemas.GetByIdAsync(mail)).ActivitySequence.Activities;
        var sender = Assert.IsType<SelectorParameter<SelectorData.LongData>>(migrated.Single(a => a.Name == "Send").Parameters[0]);
        Assert.Equal(("SenderMailAccountId", last.Id), (sender.Name, sender.Value!.Value));
        Assert.Equal(first.Id, ((SelectorParameter<SelectorData.LongData>)Assert.Single(migrated.Single(a => a.Name == "Confirm").Parameters)).Value!.Value);
        Assert.Equal(new[] { first.Id, last.Id }.Order(), (await ReferencesAsync(mail)).Select(r => r.ParameterSourceId).Order());
    }

    /// <summary>
    /// Puts a reply in the IMAP inbox of a bot account, triggers the confirmation-check job, and
    /// expects one resume message for the answered state only.
    /// </summary>
    [Fact]
    public async Task J29_a_confirmation_answer_in_the_sender_inbox_publishes_the_ready_to_resume_message()
    {
        using var scope = master.Services.CreateScope();
        var encryption = scope.ServiceProvider.GetRequiredService<GalmeRo.Common.Services.Abstractions.IEncryptionService>();
        var bot = await InsertAsync(new MailAccountSettings
        {
            Name = "bot-" + Guid.NewGuid().ToString("N")[..8], Email = "bot@localhost", Login = "bot@localhost", Password = await encryption.EncryptValue("events"),
            Protocols = [new MailAccountSettingsProtocol { Protocol = MailProtocols.Imap, Host = "127.0.0.1", Port = 1143 }]
        });
        var awaiting = scope.ServiceProvider.GetRequiredService<IWorkflowAwaitingStateService>();
        // The serialized sender parameter is the payload of both awaiting states, tying them to
        // the bot account's inbox.
        var sender = ActivityParametersSerializer.Serialize(
            [new SelectorParameter<SelectorData.LongData>("SenderMailAccountId", true, ParameterSourceTypes.MailAccount, false) { Value = new(bot.Id) }]);
        var (answered, unanswered) = (new WorkflowAwaitingStateModelCreate(), new WorkflowAwaitingStateModelCreate());
        foreach (var state in new[] { answered, unanswered })
        {
            (state.WorkflowSchemaId, state.WorkflowInstanceId, state.ActivityId) = (7, Guid.NewGuid(), Guid.NewGuid());
            (state.UniqueName, state.Payload) = (typeof(ConfirmationActivity).FullName!, sender);
            await awaiting.AddAwaitingStateAsync(state);
        }

        var published = new List<WorkflowReadyToResumeMessage>();
        // Collects published messages under a lock, since the job publishes them apart from the
        // test's own flow.
        var observer = new InternalEventObserver<WorkflowReadyToResumeMessage>(m => { lock (published) published.Add(m); return Task.CompletedTask; })
            .Subscribe(master.Services.GetRequiredService<InternalEventObservable<WorkflowReadyToResumeMessage>>());
        // The reply the recipient sends with the answer link: its subject is the JSON of the request mail.
        using (var imap = new MailKit.Net.Imap.ImapClient())
        {
            await imap.ConnectAsync("127.0.0.1", 1143, MailKit.Security.SecureSocketOptions.None);
            await imap.AuthenticateAsync("bot@localhost", "events");
            // Sent from boss to bot. The subject is JSON with activityKey as "instance|step" and
            // path "2"; the body is empty.
            var reply = new MimeKit.MimeMessage(
                [MimeKit.MailboxAddress.Parse("boss@localhost")], [MimeKit.MailboxAddress.Parse("bot@localhost")],
                System.Text.Json.JsonSerializer.Serialize(new { activityKey = $"{answered.WorkflowInstanceId}|{answered.ActivityId}", path = "2" }),
                new MimeKit.TextPart("plain") { Text = "" });
            // Appends the reply straight into the inbox rather than sending it, so it is there
            // when the job checks.
            await imap.Inbox.AppendAsync(new MailKit.AppendRequest(reply));
        }
        try
        {
            var scheduler = await master.Services.GetRequiredService<Quartz.ISchedulerFactory>().GetScheduler();
            await scheduler.TriggerJob(GalmeRo.BusinessLogic.QuartzJobs.BackgroundJobs.CheckConfirmationResponsesJob.Key);
            // Polls every 100 ms for up to 100 rounds, about ten seconds, and stops as soon as a
            // message arrives.
            for (var i = 0; i < 100 && published.Count == 0; i++) await Task.Delay(100);
        }
        finally
        {
            // Unsubscribes even when the trigger fails, so later tests publishing the same message
            // type do not feed this list.
            observer.Unsubscribe();
        }

        var message = Assert.Single(published);
        // The message names schema 7 and the answered instance and step. Its single parameter is
        // the path "2" from the reply subject.
        Assert.Equal((7L, answered.WorkflowInstanceId, answered.ActivityId, "2"), (message.WorkflowSchemaId, message.WorkflowInstanceId, message.ActivityId, Assert.Single(message.Parameters)));
        foreach (var state in new[] { answered, unanswered })
            await awaiting.RemoveAwaitingStateAsync(state.WorkflowInstanceId, state.ActivityId!.Value);
    }
}

/// <summary>A plug-in step that waits for an outside answer (loaded from the CustomActivities folder).</summary>
public sealed class AwaitAnswerActivity : ActivityImplementation, IActivityImplementation
{
    /// <summary>
    /// Marked Blocking, so in the tests a run reaching this step pauses and records an awaiting
    /// state instead of going on.
    /// </summary>
    ActivityBehaviors IActivityImplementation.Behavior => ActivityBehaviors.Blocking;

    /// <summary>
    /// Takes no parameters and declares one text result, Answer, which the condition in the plug-in
    /// test reads.
    /// </summary>
    public override ActivityInterface ActivityInterface => new() { Parameters = [], Results = [new("Answer", ActivityDataTypes.Text)] };

    /// <summary>
    /// Returns no results. In the test, the only Answer value supplied is the "yes" carried by the
    /// resume message.
    /// </summary>
    public override Task<List<ActivityResult>> HandleAsync(List<ActivityParameter> parameters, Dictionary<Guid, List<ActivityResult>> results, CancellationToken cancellationToken) =>
        Task.FromResult(new List<ActivityResult>());
}
