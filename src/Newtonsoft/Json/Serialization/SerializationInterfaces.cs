/*
 * Resolves a contract for a type, gets and sets a member's value on a given target, and declares a
 * delegate that builds objects from params arguments.
 */
using System;

namespace Newtonsoft.Json.Serialization
{
    public interface IContractResolver
    {
        JsonContract ResolveContract( Type type );
    }

    internal interface IMetadataTypeAttribute
    {
        Type MetadataClassType { get; }
    }

    public interface IValueProvider
    {
        void SetValue( object target, object value );

        object GetValue( object target );
    }

    public delegate object ObjectConstructor<T>( params object[] args );
}
