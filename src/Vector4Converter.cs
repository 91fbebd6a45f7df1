/*
 * Converts a UnityEngine Vector4 to and from a JSON object of four floats, read and written by
 * position.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

public class Vector4Converter : JsonConverter
{
    public Vector4Converter()
    {
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        if (value == null)
        {
            return;
        }

        Vector4 vector = (Vector4)value;


        writer.WriteStartObject();

        writer.WritePropertyName("x");
        serializer.Serialize(writer, vector.x);

        writer.WritePropertyName("y");
        serializer.Serialize(writer, vector.y);

        // The z component is written under the key w, and the w component under h, the same names
        // RectConverter uses.
        writer.WritePropertyName("w");
        serializer.Serialize(writer, vector.z);

        writer.WritePropertyName("h");
        serializer.Serialize(writer, vector.w);

        writer.WriteEndObject();
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.None)
        {
            return null;
        }

        // Property names are skipped unchecked, so the third value becomes z and the fourth w; for
        // example, {x:1,y:2,w:3,h:4} reads back as (1,2,3,4).
        reader.Read();

        reader.Read();
        float xValue = (float)serializer.Deserialize(reader, typeof(float));

        reader.Read();

        reader.Read();
        float yValue = (float)serializer.Deserialize(reader, typeof(float));

        reader.Read();

        reader.Read();
        float wValue = (float)serializer.Deserialize(reader, typeof(float));

        reader.Read();

        reader.Read();
        float hValue = (float)serializer.Deserialize(reader, typeof(float));

        // Moves onto EndObject so the object is fully consumed before returning.
        reader.Read();

        return new Vector4(xValue, yValue, wValue, hValue);
    }

    public override bool CanConvert(Type objectType)
    {
        return objectType.Equals(typeof(Vector4));
    }
}
