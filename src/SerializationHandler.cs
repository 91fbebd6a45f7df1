using System.Collections.Generic;

/// <summary>
/// Default implementation of <see cref="ISerializationHandler"/>
/// </summary>
public class SerializationHandler : ISerializationHandler
{
    private delegate string ReplacementDelegate();

    private static JSONSerializer jsonSerializer = new JSONSerializer();

    /// <summary>
    /// Placeholder tokens in configuration text mapped to functions returning device paths; each is
    /// evaluated on every configuration load, not cached.
    /// </summary>
    private static readonly Dictionary<string, ReplacementDelegate> ReplacementDictionary =
        new Dictionary<string, ReplacementDelegate>()
    {
        { "#Sideloaded", () => { return Utilities.DeviceData.ApplicationCachePath; } },
        { "#StreamingAssets", () => { return Utilities.DeviceData.StreamingAssetsPath;} }
    };

    /// <summary>
    /// Serializes an object to the provided types serialized in text
    /// </summary>
    public string Serialize(object source, bool noType = false)
    {
        return jsonSerializer.Serialize(source, noType);
    }

    /// <summary>
    /// Deserializes raw text to specified object type
    /// </summary>
    public T Deserialize<T>(string source)
    {
        // Only Configuration text has placeholders substituted; every other type is deserialized
        // as given.
        if (typeof(T) == typeof(Configuration))
        {
            ProcessConfiguration(ref source);
        }
        return jsonSerializer.Deserialize<T>(source);
    }

    private void ProcessConfiguration(ref string configuration)
    {
        // Replacement is plain text substitution over the whole string, so a token inside any
        // value, not only paths, is replaced too.
        foreach (KeyValuePair<string, ReplacementDelegate> replacement in ReplacementDictionary)
        {
            configuration = configuration.Replace(replacement.Key, replacement.Value());
        }
    }
}
