/*
 * Keeps realms in a process-wide dictionary, so sessions built with the same realm name share one
 * DataGroups. CreateDataGroup wires a feed into a named group's Messages subject, and each session
 * joined through AddStream forwards those messages to its own Stream. Nothing is replayed, so a
 * session only receives messages published after it joins.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive.Subjects;
namespace GarnoNia.Nirvana;
public class Session(string realmName) : IDisposable
{
    public DataGroups DataGroups { get; } = DataGroups.Realms.GetOrAdd(realmName, _ => new());
    public Subject<IMessage> Stream { get; } = new();
    public event EventHandler<Exception> AsynchronousExceptionRaised;
    /// <summary>
    /// Creates the empty-named group if absent, then subscribes this session to it.
    /// </summary>
    public void Initialize() => DataGroups.GetOrAdd("", n => new(n, DataGroups)).AddStream(this);
    internal void Raise(Exception e) => AsynchronousExceptionRaised?.Invoke(this, e);
    public void Dispose() => Stream.OnCompleted();
}

public class DataGroups : ConcurrentDictionary<string, DataGroup>
{
    // Stand-in for Nirvana realm servers: the realms of this process, by name.
    internal static ConcurrentDictionary<string, DataGroups> Realms = new();
    internal Subject<(DataGroup Group, Session Stream)> Added = new();
    public bool EnableAdmin { get; set; }
    public void DeleteDataGroup(string name)
    {
        if (TryRemove(name, out var group))
        {
            // Sessions see no completion, since AddStream passes no completion handler; unknown
            // names are ignored.
            group.Messages.OnCompleted();
        }
    }
}

public class DataGroup(string name, DataGroups dataGroups)
{
    internal Subject<IMessage> Messages = new();
    public string Name => name;
    public void AddStream(Session session)
    {
        Messages.Subscribe(session.Stream.OnNext, session.Raise);
        // Joins made while EnableAdmin is false are never reported later.
        if (dataGroups.EnableAdmin)
        {
            dataGroups.Added.OnNext((this, session));
        }
    }
}

public static class NirvanaRx
{
    public static DataGroup CreateDataGroup(DataGroups dataGroups, IObservable<IMessage> feed, string name)
    {
        // An existing name keeps its group, so several feeds merge into it.
        var group = dataGroups.GetOrAdd(name, n => new(n, dataGroups));
        feed.Subscribe(group.Messages);
        return group;
    }
    public static IObservable<(DataGroup Group, Session Stream)> ToStreamAddedObservable(this DataGroups dataGroups) => dataGroups.Added;
}

public interface IMessage;

public record Message(string Data, string Tag) : IMessage;
