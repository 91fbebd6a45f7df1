/*
 * A Dictionary whose keys are always matched with StringComparer.OrdinalIgnoreCase, so "Key" and
 * "KEY" name the same entry. Every constructor passes the one static comparer to the base class.
 * The obsolete overloads accept a comparer only to discard it. They then call CheckComparer, which
 * logs a warning when the caller asked for any other comparer.
 */
using System;
using System.Collections.Generic;


public class CaseInsensitiveOrdinalDictionary<TValue> : Dictionary<string, TValue>
{
    /// <summary>
    /// Case-insensitive string comparer using ordinal comparisons.
    /// </summary>
    private static readonly StringComparer STRING_COMPARER = StringComparer.OrdinalIgnoreCase;



    /// <summary>
    /// Creates a new, empty dictionary.
    /// </summary>
    public CaseInsensitiveOrdinalDictionary() : base(STRING_COMPARER) { }

    /// <summary>
    /// Creates a new, empty dictionary with the specified initial capacity.
    /// </summary>
    /// <param name="capacity">The capacity.</param>
    public CaseInsensitiveOrdinalDictionary(int capacity) : base(capacity, STRING_COMPARER) { }

    /// <summary>
    /// Creates a new, shallow copy of the specified dictionary.
    /// </summary>
    /// <param name="dictionary">The dictionary to copy.</param>
    public CaseInsensitiveOrdinalDictionary(IDictionary<string, TValue> dictionary) : base(dictionary, STRING_COMPARER) { }

    /// <summary>
    /// Creates a new, empty dictionary with the specified initial capacity and string comparer.
    /// The ignored comparer will be replaced with StringComparer.OrdinalIgnoreCase.
    /// Use the basic construction overloads to avoid sending a comparer parameter.
    /// </summary>
    /// <param name="capacity">The capacity.</param>
    /// <param name="comparer">Ignored.</param>
    [Obsolete("Comparer parameter will be ignored. Will always use StringComparer.OrdinalIgnoreCase.", false)]
    public CaseInsensitiveOrdinalDictionary(int capacity, IEqualityComparer<string> comparer) : base(capacity, STRING_COMPARER)
    {
        this.CheckComparer(comparer);
    }

    /// <summary>
    /// Creates a new, shallow copy of the specified dictionary with the specified string comparer.
    /// The ignored comparer will be replaced with StringComparer.OrdinalIgnoreCase.
    /// Use the basic construction overloads to avoid sending a comparer parameter.
    /// </summary>
    /// <param name="dictionary">The dictionary to copy.</param>
    /// <param name="comparer">Ignored.</param>
    [Obsolete("Comparer parameter will be ignored. Will always use StringComparer.OrdinalIgnoreCase.", false)]
    public CaseInsensitiveOrdinalDictionary(IDictionary<string, TValue> dictionary, IEqualityComparer<string> comparer) : base(dictionary, STRING_COMPARER)
    {
        this.CheckComparer(comparer);
    }

    /// <summary>
    /// Creates a new, empty dictionary with the specified string comparer.
    /// The ignored comparer will be replaced with StringComparer.OrdinalIgnoreCase.
    /// Use the basic construction overloads to avoid sending a comparer parameter.
    /// </summary>
    /// <param name="comparer">Ignored.</param>
    [Obsolete("Comparer parameter will be ignored. Will always use StringComparer.OrdinalIgnoreCase.", false)]
    public CaseInsensitiveOrdinalDictionary(IEqualityComparer<string> comparer) : base(STRING_COMPARER)
    {
        this.CheckComparer(comparer);
    }



    /// <summary>
    /// Runs after the base constructor has already installed STRING_COMPARER, so it only reports
    /// and never changes the comparer; the instance works the same either way.
    /// </summary>
    private void CheckComparer(IEqualityComparer<string> comparer)
    {
        // A reference check: any other object, including null or an equivalent comparer obtained
        // elsewhere, triggers the warning.
        if (comparer != STRING_COMPARER)
            Utilities.Log.Warning("CaseInsensitiveOrdinalDictionary: CheckComparer: You cannot override the comparer of this class. It will be set to StringComparer.OrdinalIgnoreCase instead.");
    }
}
