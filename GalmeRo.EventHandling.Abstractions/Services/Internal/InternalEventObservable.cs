/*
 * Runs an in-process publish/subscribe hub for one message type. Observers live in a set guarded
 * by a private lock. Subscribe hands back an Unsubscriber holding that same set and lock, so
 * disposing it has the same effect as calling Unsubscribe. PublishAsync copies the set under the
 * lock and then awaits each observer in turn outside it, so observers can unsubscribe while a
 * publish is running.
 */
using GalmeRo.EventHandling.Abstractions.Models.Messages;
using System.Collections.Generic;

namespace GalmeRo.EventHandling.Abstractions.Services.Internal;

public sealed class InternalEventObservable<TMessage> where TMessage : class, IInternalEventMessage
{
    public async Task PublishAsync(TMessage message)
    {
        var subs = new List<InternalEventObserver<TMessage>>();
        lock (_lock)
        {
            subs = [.. _subscribers];
        }

        foreach (var sub in subs)
        {
            // Observers are awaited one after another; an exception from one propagates and skips
            // the rest for this message.
            await sub.EventOccurredAsync(message);
        }
    }

    public IDisposable Subscribe(InternalEventObserver<TMessage> subscriber)
    {
        lock (_lock)
        {
            _subscribers.Add(subscriber);
        }
        return new Unsubscriber<TMessage>(_subscribers, subscriber, _lock);
    }

    public void Unsubscribe(InternalEventObserver<TMessage> subscriber)
    {
        lock (_lock)
        {
            _subscribers.Remove(subscriber);
        }
    }

    private readonly object _lock = new();
    private readonly HashSet<InternalEventObserver<TMessage>> _subscribers = [];
    public Guid tmpId = Guid.NewGuid();
}

public sealed class Unsubscriber<TMessage> : IDisposable
    where TMessage : class, IInternalEventMessage
{
    private readonly ISet<InternalEventObserver<TMessage>> _observers;
    private readonly InternalEventObserver<TMessage> _observer;
    private readonly object _sync;

    /// <summary>
    /// Without an explicit lock object the set itself is locked, which only excludes other code
    /// that locks on that same set.
    /// </summary>
    public Unsubscriber(ISet<InternalEventObserver<TMessage>> observers, InternalEventObserver<TMessage> observer)
    {
        _observers = observers;
        _observer = observer;
        _sync = observers;
    }

    public Unsubscriber(ISet<InternalEventObserver<TMessage>> observers, InternalEventObserver<TMessage> observer, object sync)
        : this(observers, observer)
    {
        _sync = sync;
    }

    /// <summary>
    /// Removes while holding the observable's lock.
    /// </summary>
    public void Dispose()
    {
        lock (_sync)
        {
            _observers.Remove(_observer);
        }
    }
}
