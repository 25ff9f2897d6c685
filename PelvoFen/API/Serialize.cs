/*
 * Turns an object's public properties into a string dictionary and then into a URL query string.
 * It reads Json.NET attributes so names and skips match the JSON contract: JsonIgnore drops a
 * property, and JsonProperty renames it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using Newtonsoft.Json;

namespace PelvoFen.Api
{
    public static class Serialize
    {
        public static string ToQueryString(object request)
        {
            var dictionary = ToDictionary(request);

            var parts = dictionary.Select(ToQueryPair);

            return string.Join("&", parts);
        }

        /// <summary>
        /// If two properties resolve to the same name, ToDictionary throws an ArgumentException.
        /// </summary>
        public static Dictionary<string, string> ToDictionary(this object request)
        {
            var dictionary = request
                .GetType()
                .GetProperties()
                .Where(IsNotIgnored)
                .ToDictionary(GetName, request.GetValue);

            return dictionary;
        }

        static bool IsNotIgnored(MemberInfo member)
        {
            var type = typeof(JsonIgnoreAttribute);

            var attribute = member.GetCustomAttribute(type);

            return attribute == null;
        }

        static string ToQueryPair(KeyValuePair<string, string> pair)
        {
            var value = HttpUtility.UrlEncode(pair.Value);

            return $"{pair.Key}={value}";
        }

        static string GetName(MemberInfo member)
        {
            var attribute = member.GetCustomAttribute<JsonPropertyAttribute>();

            return attribute?.PropertyName ?? member.Name;
        }

        static string GetValue(this object request, PropertyInfo property)
        {
            var value = property.GetValue(request);

            // A null value becomes the literal text null, so the key still appears in the query.
            if (value == null) return "null";

            // Enums go out as their numeric value, so a member equal to 2 is written as 2 rather
            // than its name.
            if (value is Enum @enum)
                return @enum.ToString("D");

            return value.ToString();
        }
    }
}
