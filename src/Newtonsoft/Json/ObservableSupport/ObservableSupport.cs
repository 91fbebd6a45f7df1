/*
 * Delegates, notification interfaces and an action enum for change events on collections and
 * properties. Each handler receives the sender and an event-args object. INotifyCollectionChanged
 * and INotifyPropertyChanging each expose one event, typed by these delegates.
 */
namespace Newtonsoft.Json.ObservableSupport
{
    public delegate void AddingNewEventHandler( object sender, AddingNewEventArgs e );

    public delegate void NotifyCollectionChangedEventHandler( object sender, NotifyCollectionChangedEventArgs e );

    public delegate void PropertyChangingEventHandler( object sender, PropertyChangingEventArgs e );

    public interface INotifyCollectionChanged
    {
        event NotifyCollectionChangedEventHandler CollectionChanged;
    }

    public interface INotifyPropertyChanging
    {
        event PropertyChangingEventHandler PropertyChanging;
    }

    public enum NotifyCollectionChangedAction
    {
        Add,
        Remove,
        Replace,
        Move,
        Reset
    }
}
