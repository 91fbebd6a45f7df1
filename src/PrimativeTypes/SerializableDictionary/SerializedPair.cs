namespace PrimativeTypes.SerializableDictionary
{
    // The concrete pair that SerializedDictionary stores: a name and an engine object.
    [System.Serializable]
    public class SerializedPair : Internal.SerializedBaseKeyValuePair<string, UnityEngine.Object>
    {
    }
}
