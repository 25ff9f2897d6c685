/*
 * Synchronous client for the time-study service. The constructor reads a bearer token and puts it
 * on every request's Authorization header. The request methods get or post JSON, block on the
 * result and deserialize it, returning an empty response when deserialization yields null. JSON
 * and query-string helpers and an int converter sit alongside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using PelvoFen.Models;
using PelvoFen.Api.Responses;
using PelvoFen.Api.Requests;
using Xamarin.Essentials;
using System.Web;
using Newtonsoft.Json.Linq;

namespace PelvoFen.Api
{
    public class VelveRiaAPI

    {
        string _baseUrl = "api.timestudy.example/api";
        private readonly HttpClient _client;     
       
        public VelveRiaAPI()
        {
            _client = new HttpClient(GetCertificateCheckingHandler());
            // Blocks until the token read completes; if no token is stored, the header value is
            // just Bearer followed by a space.
            var token = SecureStorage.GetAsync("token").Result;
            _client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
        }

        public HttpClientHandler GetCertificateCheckingHandler()
        {
            HttpClientHandler handler = new HttpClientHandler();
            // Accepts a server certificate only when platform validation reports no policy errors,
            // so a missing certificate, a name mismatch or a chain error fails the request.
            handler.ServerCertificateCustomValidationCallback = (message, cert, chain, errors) =>
            {
                return errors == System.Net.Security.SslPolicyErrors.None;
            };
            return handler;
        }

        #region GetTimestudies
        public GetTimeStudiesResponse GetTimestudies()
        {
            var resultTask = _client.GetAsync(_baseUrl + "timestudy/all");
            var response = resultTask.Result;
            // The body is deserialized whatever the status code; an empty body yields null, which
            // is replaced below by an empty response.
            var timestudies = JsonConvert.DeserializeObject<GetTimeStudiesResponse>(response.Content.ReadAsStringAsync().Result);

            if (timestudies != null)
            {
                return timestudies;
            }
            else
            {
                return new GetTimeStudiesResponse();
            }
        }
        #endregion

        #region GetTimeStudy
        public GetTimeStudyResponse GetTimeStudy(GetTimeStudyRequest request)
        {
            var content = ConvertToStringContent(request);
            var resultTask = _client.PostAsync(_baseUrl + "timestudy", content);
            var response = resultTask.Result;
            var timestudy = JsonConvert.DeserializeObject<GetTimeStudyResponse>(response.Content.ReadAsStringAsync().Result);

            if (timestudy != null)
            {
                return timestudy;
            }
            else
            {
                return new GetTimeStudyResponse();
            }
        }
        #endregion

        #region Converter
        /// <summary>
        /// Generic method used to convert any model to StringContent necessasry for HttpClient requests
        /// </summary>
        public StringContent ConvertToStringContent(object model)
        {
            // NullValueHandling.Include writes null properties as JSON null, so the server sees
            // every property, e.g. {"Name": null}.
            var model_json = JsonConvert.SerializeObject(model, Formatting.Indented, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Include
            });
            return new StringContent(model_json, System.Text.Encoding.UTF8, "application/json");

            #endregion
        }

        public string ObjToQueryString(object obj)
        {
            string json = JsonConvert.SerializeObject(obj);
            // Reading the JSON back as string pairs turns primitive values into text, e.g. 5
            // becomes "5"; a nested object or array cannot be read as a string and makes this
            // throw.
            IDictionary<string, string> dic = JsonConvert.DeserializeObject<IDictionary<string, string>>(json);
            // Pairs with null values are dropped, and keys and values are URL-encoded; e.g. {A: 5,
            // B: null, C: "x y"} gives ?A=5&C=x+y.
            IEnumerable<string> items = dic.Where(x => x.Value != null).Select(x => HttpUtility.UrlEncode(x.Key) + "=" + HttpUtility.UrlEncode(x.Value));
            return "?" + String.Join("&", items);
        }

        public string CleanJsonFromHttpResponse(HttpResponseMessage result)
        {
            var json = result.Content.ReadAsStringAsync().Result;
            // Removes each backslash-quote pair from the body, e.g. the text {\"id\":1} becomes
            // {id:1}; unescaped quotes stay.
            return json.Replace("\\\"", "");


        }
    }

    public class NullAsZeroIntConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Only plain int matches, not int?, so nullable properties keep Json.NET's normal
            // handling.
            return objectType == typeof(int);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.Value == null)
                return 0;

            // A JSON null was already mapped to 0 above. Convert.ToInt32 rounds fractions to even
            // and parses numeric strings, e.g. 2.5 becomes 2 and "7" becomes 7; non-numeric text
            // throws.
            return Convert.ToInt32(reader.Value);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value);
        }


    }
}
