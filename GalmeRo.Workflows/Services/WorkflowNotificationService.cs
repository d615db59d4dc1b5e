/*
 * Turns internal workflow and activity state messages into observable streams and data event hub
 * calls. The constructor subscribes two observers to the injected internal observables. Each
 * observer sends its messages to a private handler. Activity messages are mapped and pushed as one
 * batch on ActivityNotificationsStream. Workflow messages are pushed on WorkflowStateChangedStream
 * and then reported to the event hub. Each stream is created once per service instance and shared
 * by all of its subscribers.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Master.Common;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.EventHandling.Abstractions.Models.Messages;
using GalmeRo.EventHandling.Abstractions.Services.Internal;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Presentation;
using GalmeRo.Workflows.Services.Contracts;

namespace GalmeRo.Workflows.Services;

///<inheritdoc cref="IWorkflowNotificationService"/>
internal class WorkflowNotificationService : IWorkflowNotificationService
{
    /// <summary>
    /// A Subject passes each OnNext to its current subscribers only; one that subscribes later does
    /// not receive earlier notifications.
    /// </summary>
    public ISubject<ActivityStateChangedArgs> ActivityNotificationsStream { get; } =
        new Subject<ActivityStateChangedArgs>();

    public ISubject<WorkflowStateChangedArgs> WorkflowStateChangedStream { get; } =
        new Subject<WorkflowStateChangedArgs>();

    private readonly IDataEventHubService _dataEventHubService;
    private readonly IDateTimeProvider _dateTimeProvider;

    public WorkflowNotificationService(
        IDataEventHubService dataEventHubService,
        IDateTimeProvider dateTimeProvider,
        InternalEventObservable<WorkflowStateChangedMessage> workflowEventObservable,
        InternalEventObservable<ActivityStateChangedMessage> activityEventObservable)
    {
        _dataEventHubService = dataEventHubService;
        _dateTimeProvider = dateTimeProvider;

        var workflowEventObserver = new InternalEventObserver<WorkflowStateChangedMessage>(SendWorkflowStateChangedAsync);
        // The observers are not kept in fields; they exist only through these subscriptions, and
        // handleOnceOnly is false for both.
        workflowEventObserver.Subscribe(workflowEventObservable, handleOnceOnly: false);

        var activityEventObserver = new InternalEventObserver<ActivityStateChangedMessage>(SendActivityStatesChangedAsync);
        activityEventObserver.Subscribe(activityEventObservable, handleOnceOnly: false);
    }

    private async Task SendActivityStatesChangedAsync(ActivityStateChangedMessage stateChangedMessage)
    {
        // Each state becomes one ActivityStateChangedModel. For example, a message with three
        // states yields one notification carrying a list of three models.
        var states = stateChangedMessage.States
            .Select(x => new ActivityStateChangedModel(x.ActivityId, x.ActivityStatus, x.IsCurrent))
            .ToList();

        // A message with no states publishes nothing. The schema and instance ids come from the
        // first state only, so all states in a message are treated as belonging to that instance.
        if (states.Count > 0)
        {
            ActivityNotificationsStream.OnNext(new ActivityStateChangedArgs(stateChangedMessage.States[0].WorkflowSchemaId,
                                                            stateChangedMessage.States[0].WorkflowInstanceId,
                                                            states));
        }
    }

    private async Task SendWorkflowStateChangedAsync(WorkflowStateChangedMessage stateChangedMessage)
    {
        // When the message has no Time, the current time is used. It is read again for the hub
        // call, so the two times can differ slightly.
        WorkflowStateChangedStream.OnNext(new WorkflowStateChangedArgs(stateChangedMessage.WorkflowSchemaId,
                                                       stateChangedMessage.WorkflowInstanceId,
                                                       stateChangedMessage.Status,
                                                       stateChangedMessage.Time ?? _dateTimeProvider.Now));

        // The stream is notified before the hub calls. The two hub calls are awaited in order, so
        // if the first fails, the history update is not reached.
        await _dataEventHubService.FinishWorkflowExecutingAsync(stateChangedMessage.WorkflowSchemaId,
                                                                stateChangedMessage.Status.ToString(),
                                                                stateChangedMessage.Time ?? _dateTimeProvider.Now);
        await _dataEventHubService.ProcessHistoryUpdateAsync(stateChangedMessage.WorkflowSchemaId);
    }
}
