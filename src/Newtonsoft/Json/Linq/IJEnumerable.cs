/*
 * A sequence of JTokens whose indexer, given a key, yields another sequence of JTokens.
 */
using System.Collections;
using System.Collections.Generic;

namespace Newtonsoft.Json.Linq
{
    public interface IJEnumerable<T> : IEnumerable, IEnumerable<T> where T : JToken
    {
        IJEnumerable<JToken> this[ object key ] { get; }
    }
}
