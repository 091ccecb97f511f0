using System.Text.Json;

namespace Tallabex.Grid.Json
{
    /// <summary>
    /// Reads JSON values as plain .NET values: the shapes HtmlGridJsonConverter writes.
    /// </summary>
    public static class DictionaryStringObjectJsonConverter
    {
        /// <summary>
        /// The value the reader is on: a string, a bool, null, a long for a whole number else a
        /// decimal, a dictionary for an object and an array for an array. The reader ends on the
        /// value's last token.
        /// </summary>
        public static object? ExtractValue(ref Utf8JsonReader reader, JsonSerializerOptions options)
        {
            switch (reader.TokenType)
            {
                case JsonTokenType.String:
                    return reader.GetString();
                case JsonTokenType.True:
                    return true;
                case JsonTokenType.False:
                    return false;
                case JsonTokenType.Null:
                    return null;
                case JsonTokenType.Number:
                    return reader.TryGetInt64(out var number) ? (object)number : reader.GetDecimal();
                case JsonTokenType.StartObject:
                    return ReadAsDictionary(ref reader, null, options);
                case JsonTokenType.StartArray:
                    var items = new List<object?>();
                    while (reader.Read() && reader.TokenType != JsonTokenType.EndArray)
                    {
                        items.Add(ExtractValue(ref reader, options));
                    }
                    return items.ToArray();
                default:
                    throw new JsonException($"JsonTokenType was of type {reader.TokenType}, which is no value");
            }
        }

        public static Dictionary<string, object?> ReadAsDictionary(ref Utf8JsonReader reader, Type? typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType != JsonTokenType.StartObject)
            {
                throw new JsonException($"JsonTokenType was of type {reader.TokenType}, only objects are supported");
            }

            var dictionary = new Dictionary<string, object?>();
            while (reader.Read() && reader.TokenType != JsonTokenType.EndObject)
            {
                var key = reader.GetString()!;
                reader.Read();
                dictionary[key] = ExtractValue(ref reader, options);
            }

            return dictionary;
        }
    }
}
