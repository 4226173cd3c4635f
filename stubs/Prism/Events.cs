// Stand-in for the Prism package (Prism.Events): a small event aggregator, not the real library.
namespace Prism.Events;

public enum ThreadOption
{
    PublisherThread,
    UIThread,
    BackgroundThread
}

/// <summary>One subscription: the subscriber and the thread it runs on.</summary>
public sealed class SubscriptionToken
{
    internal SubscriptionToken(Delegate action, ThreadOption threadOption)
    {
        Action = action;
        ThreadOption = threadOption;
    }

    internal Delegate Action { get; }
    internal ThreadOption ThreadOption { get; }
}

public abstract class EventBase
{
    private readonly List<SubscriptionToken> _subscriptions = new();

    /// <summary>Where UIThread subscribers run; null runs them on the publisher's thread.</summary>
    public SynchronizationContext SynchronizationContext { get; set; }

    protected SubscriptionToken InternalSubscribe(Delegate action, ThreadOption threadOption)
    {
        ArgumentNullException.ThrowIfNull(action);
        var token = new SubscriptionToken(action, threadOption);
        lock (_subscriptions)
        {
            // Held by a strong reference, so a subscriber stays alive until it unsubscribes; Prism
            // holds a weak reference by default.
            _subscriptions.Add(token);
        }
        return token;
    }

    protected void InternalUnsubscribe(Delegate action)
    {
        lock (_subscriptions)
        {
            int index = _subscriptions.FindIndex(s => s.Action.Equals(action));
            if (index >= 0)
            {
                _subscriptions.RemoveAt(index);
            }
        }
    }

    protected void InternalPublish(Action<Delegate> invoke)
    {
        SubscriptionToken[] subscriptions;
        lock (_subscriptions)
        {
            subscriptions = _subscriptions.ToArray();
        }
        foreach (var s in subscriptions)
        {
            Action call = () => invoke(s.Action);
            if (s.ThreadOption == ThreadOption.BackgroundThread)
            {
                Task.Run(call);
            }
            else if (s.ThreadOption == ThreadOption.UIThread && SynchronizationContext != null)
            {
                SynchronizationContext.Post(_ => call(), null);
            }
            else
            {
                // A UIThread subscriber with no context also runs here, on the publisher's thread;
                // Prism instead throws when such a subscription is made.
                call();
            }
        }
    }
}

public class PubSubEvent : EventBase
{
    public SubscriptionToken Subscribe(Action action, ThreadOption threadOption = ThreadOption.PublisherThread)
        => InternalSubscribe(action, threadOption);

    public void Unsubscribe(Action subscriber) => InternalUnsubscribe(subscriber);

    public void Publish() => InternalPublish(a => ((Action)a)());
}

public class PubSubEvent<TPayload> : EventBase
{
    public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread)
        => InternalSubscribe(action, threadOption);

    public void Unsubscribe(Action<TPayload> subscriber) => InternalUnsubscribe(subscriber);

    public void Publish(TPayload payload) => InternalPublish(a => ((Action<TPayload>)a)(payload));
}

public interface IEventAggregator
{
    TEvent GetEvent<TEvent>() where TEvent : EventBase, new();
}

/// <summary>Keeps one instance per event type; UIThread subscribers run on the context it was created on.</summary>
public class EventAggregator : IEventAggregator
{
    private readonly Dictionary<Type, EventBase> _events = new();
    private readonly SynchronizationContext _context = SynchronizationContext.Current;

    public TEvent GetEvent<TEvent>() where TEvent : EventBase, new()
    {
        lock (_events)
        {
            if (!_events.TryGetValue(typeof(TEvent), out var e))
            {
                _events[typeof(TEvent)] = e = new TEvent { SynchronizationContext = _context };
            }
            return (TEvent)e;
        }
    }
}
