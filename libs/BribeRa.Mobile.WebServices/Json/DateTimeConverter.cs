using System;
using System.Globalization;
using Newtonsoft.Json;

namespace BribeRa.Mobile.WebServices.Json
{
    /// <summary>
    /// Reads and writes the service's UTC dates, "yyyy-MM-dd HH:mm:ss" (e.g. "2024-03-05 14:30:00").
    /// ISO 8601 text is read as well; a time without an offset is taken as UTC. Every DateTime read
    /// is of kind Utc; a null or empty value gives default(DateTime).
    /// </summary>
    public class DateTimeConverter : JsonConverter
    {
        private const string Format = "yyyy-MM-dd HH:mm:ss";

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                case JsonToken.Undefined:
                    return default(DateTime);
                case JsonToken.Date:
                    // The reader has already turned ISO 8601 text into a date.
                    return reader.Value is DateTimeOffset offset ? offset.UtcDateTime : ToUtc((DateTime)reader.Value);
                case JsonToken.String:
                    return Parse((string)reader.Value, reader.Path);
                default:
                    throw new JsonSerializationException($"Unexpected token {reader.TokenType} for a date at {reader.Path}.");
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(ToUtc((DateTime)value).ToString(Format, CultureInfo.InvariantCulture));
        }

        private static DateTime Parse(string text, string path)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return default(DateTime);
            }

            var styles = DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal;
            if (DateTime.TryParseExact(text.Trim(), Format, CultureInfo.InvariantCulture, styles, out var date)
                || DateTime.TryParse(text, CultureInfo.InvariantCulture, styles, out date))
            {
                return date;
            }

            throw new JsonSerializationException($"Unexpected date \"{text}\" at {path}.");
        }

        /// <summary>
        /// A local time is converted; a time of unspecified kind is taken as UTC already.
        /// </summary>
        private static DateTime ToUtc(DateTime date)
        {
            switch (date.Kind)
            {
                case DateTimeKind.Local:
                    return date.ToUniversalTime();
                case DateTimeKind.Unspecified:
                    return DateTime.SpecifyKind(date, DateTimeKind.Utc);
                default:
                    return date;
            }
        }
    }
}
