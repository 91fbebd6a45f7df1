using System.Collections.Generic;

namespace PrimativeTypes.SerializableDictionary.Internal
{
    // A string-keyed dictionary that the engine can store: the pairs live in a concrete list of the
    // subclass, reached through KeyValuePairs and SetKeyValuePair, and the converters below move
    // them between that list and the generic pair type.
    [System.Serializable]
    public abstract class SerializedBaseDictionary<T>
    {
        protected abstract List<SerializedBaseKeyValuePair<string, T>> KeyValuePairs { get; set; }

        protected abstract void SetKeyValuePair(string key, T value);

        // A missing key reads as the default value; writing adds the key or replaces its value.
        public T this[string key]
        {
            get
            {
                foreach (SerializedBaseKeyValuePair<string, T> pair in KeyValuePairs)
                {
                    if (pair.key == key)
                        return pair.value;
                }
                return default(T);
            }
            set
            {
                SetKeyValuePair(key, value);
            }
        }

        // A new list holding the same pair objects, so changing a pair's value changes the stored one.
        protected List<SerializedBaseKeyValuePair<string, T>> GetKeyValuePairsConverter<TPair>(List<TPair> values)
            where TPair : SerializedBaseKeyValuePair<string, T>
        {
            return values.ConvertAll(pair => (SerializedBaseKeyValuePair<string, T>)pair);
        }

        // Replaces the stored pairs with copies of the given ones, in the stored pair type.
        protected void SetKeyValuePairsConverter<TPair>(List<TPair> values, List<SerializedBaseKeyValuePair<string, T>> pairs)
            where TPair : SerializedBaseKeyValuePair<string, T>, new()
        {
            values.Clear();
            foreach (SerializedBaseKeyValuePair<string, T> pair in pairs)
                values.Add(new TPair { key = pair.key, value = pair.value });
        }

        protected void SetKeyValuePairConverter<TPair>(List<TPair> values, string key, T value)
            where TPair : SerializedBaseKeyValuePair<string, T>, new()
        {
            TPair existing = values.Find(pair => pair.key == key);
            if (existing != null)
                existing.value = value;
            else
                values.Add(new TPair { key = key, value = value });
        }
    }
}
