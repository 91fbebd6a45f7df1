/*
 * Delegates for factories and method calls, and internal interfaces for lists and dictionaries
 * that wrap another collection and expose it as an object.
 */
using System.Collections;

namespace Newtonsoft.Json.Utilities
{
    internal delegate T Creator<T>();

    public delegate object D1();

    /// <summary>
    /// The target comes first, then any number of arguments.
    /// </summary>
    internal delegate TResult MethodCall<T, TResult>( T target, params object[] args );

    internal interface IWrappedCollection : IList
    {
        object UnderlyingCollection { get; }
    }

    internal interface IWrappedDictionary : IDictionary
    {
        object UnderlyingDictionary { get; }
    }

    internal interface IWrappedList : IList
    {
        object UnderlyingList { get; }
    }
}
