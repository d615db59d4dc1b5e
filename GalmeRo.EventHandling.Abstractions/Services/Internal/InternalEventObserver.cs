/*
 * Wraps an async handler delegate and attaches it to an InternalEventObservable of the same
 * message type. The handler comes either from the constructor or from the handler-taking
 * Subscribe, which refuses to replace one already set. The plain Subscribe only registers with the
 * provider and keeps the returned Unsubscriber. EventOccurredAsync reads the handler and
 * unsubscriber under the lock and awaits the handler outside it. In handle-once mode it then
 * disposes the unsubscriber, so the observer leaves the provider's set after its first message.
 */
using GalmeRo.EventHandling.Abstractions.Models.Messages;

namespace GalmeRo.EventHandling.Abstractions.Services.Internal;

public sealed class InternalEventObserver<TMessage> : IInternalEventObserver
    where TMessage : class, IInternalEventMessage
{
    public InternalEventObserver()
    {
    }

    public InternalEventObserver(Func<TMessage, Task> eventHandler)
    {
        _eventHandler = eventHandler;
    }

    private IDisposable? _unsubscriber;
    private readonly object _lock = new();

    private Func<TMessage, Task>? _eventHandler;
    private Type? _eventMessageType;
    public Type? EventMessageType => _eventMessageType;
    private bool _handleOnceOnly = false;

    public async Task EventOccurredAsync(TMessage message)
    {
        IDisposable? unsubscriberToDispose;
        Func<TMessage, Task>? handlerToInvoke;

        lock (_lock)
        {
            handlerToInvoke = _eventHandler;
            unsubscriberToDispose = _unsubscriber;
        }

        // With no handler assigned the message is ignored, but a once-only subscription is still
        // removed.
        if (handlerToInvoke != null)
        {
            await handlerToInvoke(message)
                .ConfigureAwait(false);
        }
        if (_handleOnceOnly)
        {
            unsubscriberToDispose?.Dispose();
        }
    }

    public InternalEventObserver<TMessage> Subscribe(InternalEventObservable<TMessage> provider, Func<TMessage, Task> eventHandler, bool handleOnceOnly = false)
    {
        if (eventHandler is null)
        {
            throw new ArgumentNullException(nameof(eventHandler), "An event handler is not assigned to this observer");
        }
        lock (_lock)
        {
            // An observer built with the handler-taking constructor already has a handler, so this
            // overload throws for it.
            if (_eventHandler is not null)
            {
                throw new InvalidOperationException("An event handler is already assigned to this observer");
            }
            _eventHandler = eventHandler;
            _eventMessageType = typeof(TMessage);
        }

        return Subscribe(provider, handleOnceOnly);
    }

    public InternalEventObserver<TMessage> Subscribe(InternalEventObservable<TMessage> provider, bool handleOnceOnly = false)
    {
        var unsubscriber = provider.Subscribe(this);
        lock (_lock)
        {
            _unsubscriber = unsubscriber;
            _eventMessageType = typeof(TMessage);
            _handleOnceOnly = handleOnceOnly;
        }
        return this;
    }

    public void Unsubscribe()
    {
        IDisposable? unsubscriberToDispose;
        lock (_lock)
        {
            unsubscriberToDispose = _unsubscriber;
        }
        unsubscriberToDispose?.Dispose();
    }
}
