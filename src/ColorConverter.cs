/*
 * Converts a UnityEngine Color to and from a JSON object with float properties r, g, b and a. A
 * color equal to default(Color), with all four components zero, is written as JSON null, and
 * ReadJson turns a null token back into that default, so the two methods round-trip.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

public class ColorConverter : JsonConverter
{
    public ColorConverter()
    {
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        if (value == null)
        {
            return;
        }

        Color color = (Color)value;

        // Transparent black (0,0,0,0) equals default, so it becomes null rather than an object.
        if (color == default(Color))
        {
            writer.WriteNull();
            return;
        }

        writer.WriteStartObject();

        writer.WritePropertyName("r");
        serializer.Serialize(writer, color.r);

        writer.WritePropertyName("g");
        serializer.Serialize(writer, color.g);

        writer.WritePropertyName("b");
        serializer.Serialize(writer, color.b);

        writer.WritePropertyName("a");
        serializer.Serialize(writer, color.a);

        writer.WriteEndObject();
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.None)
        {
            return null;
        }
        if (reader.TokenType == JsonToken.Null)
        {
            return default(Color);
        }

        Color result = new Color();

        // Exactly four name/value pairs are read, in any order; a component whose name never
        // appears keeps 0, and an unknown name is only logged.
        for (int index = 0; index < 4; index++)
        {
            reader.Read();
            string key = reader.Value.ToString();

            reader.Read();
            float value = (float)serializer.Deserialize(reader, typeof(float));

            switch (key)
            {
                case "r":
                    result.r = value;
                    break;
                case "g":
                    result.g = value;
                    break;
                case "b":
                    result.b = value;
                    break;
                case "a":
                    result.a = value;
                    break;
                default:
                    Debug.LogError("VALUE NOT FOUND FOR " + key);
                    break;
            }
        }

        // Moves from the last value onto EndObject, so the caller resumes after this object.
        reader.Read();
        return result;
    }

    public override bool CanConvert(Type objectType)
    {
        return objectType.Equals(typeof(Color));
    }
}
