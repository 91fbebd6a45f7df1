/*
 * Option enums for Json.NET serialization, plus IJsonLineInfo. The flag enums combine by bits.
 */
using System;

namespace Newtonsoft.Json
{
    public enum ConstructorHandling
    {
        Default,
        AllowNonPublicDefaultConstructor
    }

    /// <summary>
    /// IgnoreAndPopulate is 3, which is Ignore (1) OR Populate (2).
    /// </summary>
    [Flags]
    public enum DefaultValueHandling
    {
        Include = 0,
        Ignore = 1,
        Populate = 2,
        IgnoreAndPopulate = 3
    }

    public enum Formatting
    {
        None,
        Indented
    }

    /// <summary>
    /// HasLineInfo tells whether LineNumber and LinePosition carry values.
    /// </summary>
    public interface IJsonLineInfo
    {
        bool HasLineInfo();

        int LineNumber { get; }

        int LinePosition { get; }
    }

    public enum MemberSerialization
    {
        OptOut,
        OptIn
    }

    public enum MissingMemberHandling
    {
        Ignore,
        Error
    }

    public enum NullValueHandling
    {
        Include,
        Ignore
    }

    public enum ObjectCreationHandling
    {
        Auto,
        Reuse,
        Replace
    }

    /// <summary>
    /// All is 3, which is Objects (1) OR Arrays (2).
    /// </summary>
    [Flags]
    public enum PreserveReferencesHandling
    {
        None = 0,
        Objects = 1,
        Arrays = 2,
        All = 3
    }

    public enum ReferenceLoopHandling
    {
        Error,
        Ignore,
        Serialize
    }

    public enum Required
    {
        Default,
        AllowNull,
        Always
    }

    /// <summary>
    /// All is 3, which is Objects OR Arrays, so it leaves out Auto (4).
    /// </summary>
    [Flags]
    public enum TypeNameHandling
    {
        None = 0,
        Objects = 1,
        Arrays = 2,
        Auto = 4,
        All = 3
    }
}
