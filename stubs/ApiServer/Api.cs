// Stand-in for the plant back end's transport conventions: case-insensitive JSON
// binding from the body or the query string, naive "yyyy-MM-ddTHH:mm:ss" dates in one server zone,
// 200 + JSON for every success, {"message":…} on 400, and one lock around the in-memory state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace ApiServer
{
    /// <summary>
    /// The server clock: naive wall-clock time in one zone (env PELVOFEN_TZ, default America/New_York).
    /// </summary>
    public static class Clock
    {
        /// <summary>The server's time zone.</summary>
        public static TimeZoneInfo Zone = TimeZoneInfo.FindSystemTimeZoneById(Environment.GetEnvironmentVariable("PELVOFEN_TZ") ?? "America/New_York");

        static TimeSpan shift;

        /// <summary>Now in the server zone, Kind Unspecified.</summary>
        public static DateTime Now => DateTime.SpecifyKind(TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, Zone), DateTimeKind.Unspecified) + shift;

        /// <summary>
        /// Sets the clock to a time of day today ("HH:mm"), running on from there; null or empty keeps the real time.
        /// Tests pin it (env PELVOFEN_CLOCK, or the reset hook's clock) so the seed's "today" reads alike at any hour.
        /// </summary>
        public static void Set(string timeOfDay)
        {
            shift = TimeSpan.Zero;
            if (!string.IsNullOrEmpty(timeOfDay))
                shift = Today + TimeSpan.Parse(timeOfDay) - Now;
        }

        /// <summary>Today's date in the server zone.</summary>
        public static DateTime Today => Now.Date;
    }

    /// <summary>
    /// Raised by a handler to answer 400 {"message": …}.
    /// </summary>
    public class ApiError : Exception
    {
        public ApiError(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// A request with no fields.
    /// </summary>
    public class NoArgs
    {
    }

    /// <summary>
    /// Registration, binding and reply helpers shared by every domain file.
    /// </summary>
    public static class Api
    {
        static readonly CultureInfo EnUs = new CultureInfo("en-US");

        /// <summary>Held while a handler reads or changes the state.</summary>
        public static readonly object Gate = new object();

        /// <summary>JSON options: names as declared, case-insensitive reads, naive dates.</summary>
        public static readonly JsonSerializerOptions Json = CreateOptions();

        static JsonSerializerOptions CreateOptions()
        {
            var o = new JsonSerializerOptions
            {
                PropertyNamingPolicy = null,
                PropertyNameCaseInsensitive = true,
                IncludeFields = true,
                NumberHandling = JsonNumberHandling.AllowReadingFromString,
                ReadCommentHandling = JsonCommentHandling.Skip,
                AllowTrailingCommas = true,
                Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            };
            o.Converters.Add(new NaiveDateTimeConverter());
            o.Converters.Add(new LenientBoolConverter());
            o.Converters.Add(new LenientStringConverter());
            return o;
        }

        /// <summary>
        /// Maps one route (methods comma-separated, e.g. "GET,POST") whose request T is bound from
        /// the JSON body, or from the query string when there is no body.
        /// </summary>
        public static void On<T>(this IEndpointRouteBuilder app, string methods, string path, Func<T, object> handler) where T : new()
        {
            app.MapMethods(path, methods.Split(','), async (HttpContext c) =>
            {
                try
                {
                    T req = await Read<T>(c);
                    object result;
                    lock (Gate)
                    {
                        result = handler(req);
                    }
                    return result as IResult ?? Results.Json(result, Json, statusCode: 200);
                }
                catch (ApiError e)
                {
                    return Bad(e.Message);
                }
                catch (JsonException e)
                {
                    return Bad("Invalid request: " + e.Message);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    return Results.Json(new { message = e.Message }, Json, statusCode: 500);
                }
            });
        }

        /// <summary>Maps a route with no request fields.</summary>
        public static void On(this IEndpointRouteBuilder app, string methods, string path, Func<object> handler)
        {
            app.On<NoArgs>(methods, path, _ => handler());
        }

        /// <summary>Binds T from the JSON body, or from the query string when the body is empty.</summary>
        public static async Task<T> Read<T>(HttpContext c) where T : new()
        {
            string body = "";
            if (c.Request.ContentLength > 0 || c.Request.Headers.ContainsKey("Transfer-Encoding"))
            {
                using var reader = new StreamReader(c.Request.Body);
                body = await reader.ReadToEndAsync();
            }
            if (!string.IsNullOrWhiteSpace(body))
            {
                return JsonSerializer.Deserialize<T>(body, Json) ?? new T();
            }
            var obj = new JsonObject();
            foreach (var pair in c.Request.Query)
            {
                string v = pair.Value.ToString();
                obj[pair.Key] = v == "null" ? null : JsonValue.Create(v);
            }
            foreach (var pair in c.Request.RouteValues)
            {
                obj[pair.Key] = JsonValue.Create(Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
            }
            return obj.Deserialize<T>(Json) ?? new T();
        }

        /// <summary>400 with {"message": …}.</summary>
        public static IResult Bad(string message)
        {
            return Results.Json(new { message }, Json, statusCode: 400);
        }

        /// <summary>404 with {"message": …} (the client parses non-2xx bodies as JSON objects).</summary>
        public static IResult NotFound(string message = "Not found")
        {
            return Results.Json(new { message }, Json, statusCode: 404);
        }

        /// <summary>A StatusResponse object.</summary>
        public static object Status(string message = "Success")
        {
            return new { statusCode = 200, message, isError = false };
        }

        /// <summary>The ApiResult fields (status 0 = Success) merged into a reply.</summary>
        public static Dictionary<string, object> Result(string key, object value)
        {
            return new Dictionary<string, object> { ["status"] = 0, ["errors"] = Array.Empty<string>(), ["transactionKey"] = null, [key] = value };
        }

        /// <summary>Next id for a list keyed by an int.</summary>
        public static int NextId<T>(IEnumerable<T> items, Func<T, int> id)
        {
            return items.Select(id).DefaultIfEmpty(0).Max() + 1;
        }

        /// <summary>Trimmed, case-insensitive equality; null counts as "".</summary>
        public static bool Same(string a, string b)
        {
            return string.Equals((a ?? "").Trim(), (b ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Parses a date as the client or the seed writes it (see NaiveDateTimeConverter).</summary>
        public static DateTime ParseDate(string s)
        {
            s = (s ?? "").Trim();
            var seed = Regex.Match(s, @"^D([+-]?\d+)(?:\s+(\d{1,2}:\d{2}(?::\d{2})?))?$");
            if (seed.Success)
            {
                var day = Clock.Today.AddDays(int.Parse(seed.Groups[1].Value, CultureInfo.InvariantCulture));
                return seed.Groups[2].Success ? day + TimeSpan.Parse(seed.Groups[2].Value, CultureInfo.InvariantCulture) : day;
            }
            var iso = Regex.Match(s, @"^\d{4}-\d{2}-\d{2}(?:[T ]\d{2}:\d{2}(?::\d{2})?)?");
            if (iso.Success)
            {
                return DateTime.SpecifyKind(DateTime.Parse(iso.Value, CultureInfo.InvariantCulture), DateTimeKind.Unspecified);
            }
            return DateTime.SpecifyKind(DateTime.Parse(s, EnUs), DateTimeKind.Unspecified);
        }
    }

    /// <summary>
    /// Reads ISO dates (any offset dropped: naive wall-clock time), en-US query dates
    /// ("1/15/2024 8:30:00 AM") and the seed's day offsets ("D-1 08:30" = yesterday 08:30 in the
    /// server zone); writes "yyyy-MM-ddTHH:mm:ss" without a zone.
    /// </summary>
    public class NaiveDateTimeConverter : JsonConverter<DateTime>
    {
        public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            return Api.ParseDate(reader.GetString());
        }

        public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
        }
    }

    /// <summary>Reads true/false tokens and "True"/"False"/"1"/"0" strings (query values).</summary>
    public class LenientBoolConverter : JsonConverter<bool>
    {
        public override bool Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            switch (reader.TokenType)
            {
                case JsonTokenType.True: return true;
                case JsonTokenType.False: return false;
                case JsonTokenType.Number: return reader.GetDouble() != 0;
                default:
                    string s = reader.GetString() ?? "";
                    return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
        }

        public override void Write(Utf8JsonWriter writer, bool value, JsonSerializerOptions options)
        {
            writer.WriteBooleanValue(value);
        }
    }

    /// <summary>Reads strings, and numbers or booleans into string fields as their text.</summary>
    public class LenientStringConverter : JsonConverter<string>
    {
        public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            switch (reader.TokenType)
            {
                case JsonTokenType.String: return reader.GetString();
                case JsonTokenType.Number: return Encoding(reader.ValueSpan);
                case JsonTokenType.True: return "True";
                case JsonTokenType.False: return "False";
                case JsonTokenType.Null: return null;
                default:
                    using (var doc = JsonDocument.ParseValue(ref reader))
                    {
                        return doc.RootElement.GetRawText();
                    }
            }
        }

        static string Encoding(ReadOnlySpan<byte> span)
        {
            return System.Text.Encoding.UTF8.GetString(span);
        }

        public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value);
        }
    }
}
