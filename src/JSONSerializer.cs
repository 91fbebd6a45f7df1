/*
 * Converts objects to and from indented JSON with Json.NET, using settings that write "$type" for
 * objects and include non-public instance members. Both settings objects are static and are built
 * once by Init on the first construction, so every instance shares them. Before a Target or
 * Configuration is deserialized, ProcessSource rewrites the raw text. It expands placeholders
 * through the substitutions table and turns each "#type" entry into a "$type" that Json.NET can
 * resolve. Vector3Converter writes a Vector3 as an x, y, z object and reads it back.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;

using Newtonsoft.Json;

public class JSONSerializer : ISerializationHandler
{
	public string Serialize(object source, bool noType = false)
	{
		// With noType, noTypeSettings is used and no "$type" entries are written; in both modes
		// nulls and values equal to their defaults are left out.
		var result = JsonConvert.SerializeObject(source, Formatting.Indented, noType ? noTypeSettings : settings);

		return result;
	}

	public T Deserialize<T>(string source)
	{
		// Must run before deserializing: Json.NET looks for "$type", and the placeholders have to
		// be real values before the text is parsed.
		ProcessSource<T>(ref source);

		return JsonConvert.DeserializeObject<T>(source, settings);
	}

    private void ProcessSource<T>(ref string source)
    {
        if(source.Contains("#") && typeof(T) == typeof(Target)
            || typeof(T) == typeof(Configuration)
            || typeof(T) == typeof(Target)
            || typeof(T) == typeof(Configuration))
        {
            foreach(var sub in substitutions)
            {
                // Each delegate is called at this point, so the current paths and bundle version
                // are used; every occurrence of a key anywhere in the text is replaced, including
                // "ExperienceBase" inside longer strings.
                source = source.Replace(sub.Key, sub.Value());
            }
            Match m;
            do
            {
                // For example, in "#type": "Foo" the closing quote is at m.Index + m.Length - 1,
                // so the insert gives "#type": "Foo, Assembly-CSharp", and the character at
                // m.Index + 1, the '#', becomes '$'. With the '#' gone the entry no longer
                // matches, so the loop ends once none remain. Names containing anything but
                // letters are not matched and stay as they are.
                m = Regex.Match(source, "\"#type\"\\s*:\\s*\"[A-Za-z]+\"");
                if (m.Success)
                {
                    source = source.Insert(m.Index + m.Length - 1, ", Assembly-CSharp");
                    source = source.Remove(m.Index + 1, 1);
                    source = source.Insert(m.Index + 1, "$");
                }
            } while(m.Success);
        }
    }

    // some poor workarounds

    private void PostProcessData(ref string data)
    {
        Match m;
        do
        {
            m = Regex.Match(data, "\"\\$type\":\\s*\"[A-Za-z]+,\\s*BehaviorTree\"");
            if(m.Success)
            {
                data = data.Remove(m.Index + m.Length - 13, 12);
                data = data.Insert(m.Index + m.Length - 13, "Assembly-CSharp");
            }
        } while(m.Success);

    }

	/// <summary>
	/// Static helpers that each replace one placeholder in a path; the bundle version and content
	/// base are read at call time.
	/// </summary>
	public static string InsertPlatform(string path)
	{
		return path.Replace(PLATFORM_DATA_KEY, PLAT_STRING);
	}

	public static string InsertBundleVersion(string path)
	{
		return path.Replace(UNITY_BUNDLE_VERSION_KEY, ConfigurationManager.CurrentIdentity.UnityBundleVersion);
	}

	public static string InsertContentBase(string path)
	{
        var contentBase = ARManager.ContentBase;
        return path.Replace(CONTENT_DATA_KEY, contentBase);
	}

	const string STREAMING_ASSETS_KEY = "#StreamingAssets";
	const string PERSISTENT_DATA_KEY = "#PersistentData";
	const string CONTENT_DATA_KEY = "#ContentBase";
    const string PLATFORM_DATA_KEY = "#Plat";
	const string UNITY_BUNDLE_VERSION_KEY = "#UnityBundleVersion";
    const string EXPERIENCE_BASE_OLD = "ExperienceBase";
    const string EXPERIENCE_BASE_NEW = "AExperience";
	const string PLAT_STRING = "android";

    /// <summary>
    /// Maps each placeholder to a function producing its replacement, so values are looked up on
    /// every deserialization rather than once.
    /// </summary>
    private delegate string GetResponse();
    private readonly Dictionary<string, GetResponse> substitutions = new Dictionary<string, GetResponse>
                                                                        {
                                                                            { STREAMING_ASSETS_KEY, () => Utilities.DeviceData.StreamingAssetsPath },
                                                                            { PERSISTENT_DATA_KEY, () => Utilities.DeviceData.ApplicationCachePath },
                                                                            { PLATFORM_DATA_KEY, () => PLAT_STRING },
                                                                            { UNITY_BUNDLE_VERSION_KEY, () => ConfigurationManager.CurrentIdentity.UnityBundleVersion},
                                                                            { EXPERIENCE_BASE_OLD, () => EXPERIENCE_BASE_NEW }
                                                                        };

	public JSONSerializer()
	{
		// The flag is static, so only the first instance builds the shared settings; later
		// constructions reuse them.
		if(!inited)
		{
			Init();
		}
	}

	static JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
	static JsonSerializerSettings noTypeSettings = new Newtonsoft.Json.JsonSerializerSettings();

	static bool inited = false;

	static void Init()
	{
		Newtonsoft.Json.Serialization.DefaultContractResolver contractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver();
		// Adds private and other non-public instance members to what is serialized, alongside the
		// default public ones.
		contractResolver.DefaultMembersSearchFlags |= System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;

		List<JsonConverter> converters = new List<JsonConverter>()
		{
			new Vector3Converter(),
			new Vector4Converter(),
			new ColorConverter(),
			new RectConverter(),
			new Matrix4x4Converter(),
			new Newtonsoft.Json.Converters.StringEnumConverter()
		};

		settings.ContractResolver = contractResolver;
        settings.ReferenceLoopHandling = ReferenceLoopHandling.Serialize;
		// Objects get a "$type" made of the type name and simple assembly name, such as "Foo,
		// Assembly-CSharp", the same form ProcessSource produces.
		settings.TypeNameHandling = TypeNameHandling.Objects;
		settings.TypeNameAssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
		settings.NullValueHandling = NullValueHandling.Ignore;
		settings.DefaultValueHandling = DefaultValueHandling.Ignore;
		// Properties in the JSON with no matching member are skipped instead of raising an error.
		settings.MissingMemberHandling = Newtonsoft.Json.MissingMemberHandling.Ignore;
		settings.Converters = converters;

		noTypeSettings.ContractResolver = contractResolver;
        noTypeSettings.ReferenceLoopHandling = ReferenceLoopHandling.Serialize;
		noTypeSettings.TypeNameHandling = TypeNameHandling.None;
		noTypeSettings.TypeNameAssemblyFormat = settings.TypeNameAssemblyFormat;
		noTypeSettings.NullValueHandling = NullValueHandling.Ignore;
		noTypeSettings.DefaultValueHandling = DefaultValueHandling.Ignore;
		noTypeSettings.MissingMemberHandling = Newtonsoft.Json.MissingMemberHandling.Ignore;
		noTypeSettings.Converters = converters;

		inited = true;
	}
}

public class Vector3Converter : JsonConverter
{
	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		if(value == null)
		{
			return;
		}

		var vector3 = (Vector3)value;

		writer.WriteStartObject();

		writer.WritePropertyName("x");
		serializer.Serialize(writer, vector3.x);

		writer.WritePropertyName("y");
		serializer.Serialize(writer, vector3.y);

		writer.WritePropertyName("z");
		serializer.Serialize(writer, vector3.z);

		writer.WriteEndObject();


	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		if(reader.TokenType == JsonToken.None)
			return null;

		reader.Read(); // move from null or the start of the object past "$type"
		reader.Read(); // skip the name
		// Property names are skipped rather than checked, so the values must arrive in x, y, z
		// order, as WriteJson writes them.
		float x = (float)serializer.Deserialize(reader, typeof(float));

		reader.Read();
		reader.Read(); // skip the name
		float y = (float)serializer.Deserialize(reader, typeof(float));

		reader.Read();
		reader.Read(); // skip the name
		float z = (float)serializer.Deserialize(reader, typeof(float));

		reader.Read(); // detect the end of the object

		return new Vector3(x, y, z);
	}

	public override bool CanConvert(Type objectType)
	{
		return objectType.Equals(typeof(Vector3));
	}
}
