/*
 * Converts a UnityEngine Matrix4x4 to and from a JSON object whose sixteen float properties are
 * named m00 through m33, with the first digit the row and the second the column. An all-zero
 * matrix equals default(Matrix4x4) and is written as JSON null; ReadJson maps a null token back to
 * that default, so zero matrices round-trip. WriteJson emits the entries row by row. ReadJson
 * accepts them in any order by switching on each property name, then leaves the reader on the
 * object's closing brace.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

public class Matrix4x4Converter : JsonConverter
{
    public Matrix4x4Converter()
    {
    }

    /// <summary>
    /// A null value writes nothing at all, not even a JSON null.
    /// </summary>
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        if (value == null)
        {
            return;
        }

        Matrix4x4 matrix = (Matrix4x4)value;

        // Only the all-zero matrix matches here; the identity matrix is not default and is written
        // in full.
        if (matrix == default(Matrix4x4))
        {
            writer.WriteNull();
            return;
        }

        writer.WriteStartObject();

        writer.WritePropertyName("m00");
        serializer.Serialize(writer, matrix.m00);

        writer.WritePropertyName("m01");
        serializer.Serialize(writer, matrix.m01);

        writer.WritePropertyName("m02");
        serializer.Serialize(writer, matrix.m02);

        writer.WritePropertyName("m03");
        serializer.Serialize(writer, matrix.m03);


        writer.WritePropertyName("m10");
        serializer.Serialize(writer, matrix.m10);

        writer.WritePropertyName("m11");
        serializer.Serialize(writer, matrix.m11);

        writer.WritePropertyName("m12");
        serializer.Serialize(writer, matrix.m12);

        writer.WritePropertyName("m13");
        serializer.Serialize(writer, matrix.m13);


        writer.WritePropertyName("m20");
        serializer.Serialize(writer, matrix.m20);

        writer.WritePropertyName("m21");
        serializer.Serialize(writer, matrix.m21);

        writer.WritePropertyName("m22");
        serializer.Serialize(writer, matrix.m22);

        writer.WritePropertyName("m23");
        serializer.Serialize(writer, matrix.m23);


        writer.WritePropertyName("m30");
        serializer.Serialize(writer, matrix.m30);

        writer.WritePropertyName("m31");
        serializer.Serialize(writer, matrix.m31);

        writer.WritePropertyName("m32");
        serializer.Serialize(writer, matrix.m32);

        writer.WritePropertyName("m33");
        serializer.Serialize(writer, matrix.m33);

        writer.WriteEndObject();
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        // JsonToken.None means no token has been read yet; null is returned as no value.
        if (reader.TokenType == JsonToken.None)
        {
            return null;
        }
        if (reader.TokenType == JsonToken.Null)
        {
            return default(Matrix4x4);
        }

        Matrix4x4 result = new Matrix4x4();

        // Exactly sixteen name/value pairs are consumed. The first Read lands on a PropertyName
        // whose Value is the key. The second lands on the number, which the serializer converts to
        // float.
        for (int index = 0; index < 16; index++)
        {
            reader.Read();
            string key = reader.Value.ToString();

            reader.Read();
            float value = (float)serializer.Deserialize(reader, typeof(float));

            // A name outside m00..m33 matches no case and is skipped without a log, so that entry
            // keeps 0 in the result.
            switch (key)
            {
                case "m00":
                    result.m00 = value;
                    break;
                case "m01":
                    result.m01 = value;
                    break;
                case "m02":
                    result.m02 = value;
                    break;
                case "m03":
                    result.m03 = value;
                    break;

                case "m10":
                    result.m10 = value;
                    break;
                case "m11":
                    result.m11 = value;
                    break;
                case "m12":
                    result.m12 = value;
                    break;
                case "m13":
                    result.m13 = value;
                    break;

                case "m20":
                    result.m20 = value;
                    break;
                case "m21":
                    result.m21 = value;
                    break;
                case "m22":
                    result.m22 = value;
                    break;
                case "m23":
                    result.m23 = value;
                    break;

                case "m30":
                    result.m30 = value;
                    break;
                case "m31":
                    result.m31 = value;
                    break;
                case "m32":
                    result.m32 = value;
                    break;
                case "m33":
                    result.m33 = value;
                    break;
            }
        }
        // Advances from the sixteenth value to EndObject so the caller resumes after this object.
        reader.Read();
        return result;
    }

    public override bool CanConvert(Type objectType)
    {
        return objectType.Equals(typeof(Matrix4x4));
    }
}
