/*
 * Keeps string-to-UnityEngine.Object entries in a Unity-serialized list of SerializedPair and lets
 * the base dictionary read, replace or set them through its generic converter helpers.
 */
namespace PrimativeTypes.SerializableDictionary
{
    [System.Serializable]
    public class SerializedDictionary : Internal.SerializedBaseDictionary<UnityEngine.Object>
    {
        /// <summary>
        /// This list is the storage that both overrides below hand to the converters, so the
        /// entries persist through Unity serialization.
        /// </summary>
        [UnityEngine.SerializeField]
        System.Collections.Generic.List<SerializedPair> values = new System.Collections.Generic.List<SerializedPair>();

        protected override System.Collections.Generic.List<Internal.SerializedBaseKeyValuePair<string, UnityEngine.Object>> KeyValuePairs
        {
            get
            {
                return GetKeyValuePairsConverter<SerializedPair>(values);
            }
            set
            {
                SetKeyValuePairsConverter<SerializedPair>(values, value);
            }
        }

        protected override void SetKeyValuePair(string key, UnityEngine.Object value)
        {
            SetKeyValuePairConverter<SerializedPair>(values, key, value);
        }
    }
}
