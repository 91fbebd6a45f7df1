namespace PrimativeTypes.SerializableDictionary.Internal
{
    // One entry of a serialized dictionary. The engine does not store generic types, so each
    // dictionary stores a concrete subclass of this (as SerializedPair).
    [System.Serializable]
    public class SerializedBaseKeyValuePair<TKey, TValue>
    {
        [UnityEngine.SerializeField]
        public TKey key;

        [UnityEngine.SerializeField]
        public TValue value;
    }
}
