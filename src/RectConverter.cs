/*
 * Converts a UnityEngine Rect to and from a JSON object with float properties x, y, w and h, where
 * w and h hold width and height. Unlike the color and matrix converters, it has no null shortcut:
 * every Rect, including the zero one, is written in full.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

public class RectConverter : JsonConverter
{
    public RectConverter()
    {
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        if (value == null)
        {
            return;
        }

        Rect rect = (Rect)value;

        writer.WriteStartObject();

        writer.WritePropertyName("x");
        serializer.Serialize(writer, rect.x);

        writer.WritePropertyName("y");
        serializer.Serialize(writer, rect.y);

        writer.WritePropertyName("w");
        serializer.Serialize(writer, rect.width);

        writer.WritePropertyName("h");
        serializer.Serialize(writer, rect.height);

        writer.WriteEndObject();
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.None)
        {
            return null;
        }

        // Reading is by position. Each first Read lands on a property name that is never checked,
        // and each second on its value, so the keys must come in the written order x, y, w, h.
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

        reader.Read();

        return new Rect(xValue, yValue, wValue, hValue);
    }

    public override bool CanConvert(Type objectType)
    {
        return objectType.Equals(typeof(Rect));
    }
}
