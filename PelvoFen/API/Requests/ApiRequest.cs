/*
 * Base for the typed API calls: a subclass supplies the endpoint path, verb, token and body, and
 * Dispatch turns them into one HTTP exchange that yields a StatusResponse<T>. Dispatch gets the
 * address from GetUriBuilder, which adds a query string from GetQueryParameters only for GET. It
 * then reads the verb from GetHttpMethod and attaches the JSON of the whole object as the body for
 * POST and PUT. The reply's status decides how Content, IsError and Message are filled, and any
 * exception during the exchange is caught and returned as a 500 response instead of being thrown.
 */
namespace PelvoFen.Api.Requests
{
    using PelvoFen.Api.Responses;
    using PelvoFen.Helpers;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web;
    public abstract class ApiRequest<T> : IApiRequest<T>
    {
        /// <summary>
        /// Hands back the response's content so Dispatch can dispose it in its own using block.
        /// </summary>
        private static HttpContent GetContent(HttpResponseMessage response)
        {
            return response.Content;
        }


        /// <summary>
        /// Explicit interface implementation, so it is reached only through an IApiRequest&lt;T&gt;
        /// reference; the caller owns the HttpClient and the token, and cancelling the token ends
        /// in the catch below as a 500 response rather than an exception.
        /// </summary>
        async Task<StatusResponse<T>> IApiRequest<T>.Dispatch(HttpClient client, CancellationToken token)
        {
            // Create request URI
            try
            {
                var uri = GetUriBuilder().Uri;
                var method = GetHttpMethod();

                var request = new HttpRequestMessage
                {
                    Method = method,
                    RequestUri = uri
                };

                // Any other verb goes out with no body, and only GET gets its parameters in the
                // query through the base builder.
                if (method == HttpMethod.Post || method == HttpMethod.Put)
                    request.Content = GetHttpContent();

                // Add authorization header if not null
                object authorizationToken = GetAuthToken();
                // An empty token leaves the request without an Authorization header rather than
                // sending Bearer with nothing after it.
                if (!string.IsNullOrEmpty(authorizationToken.ToString()))
                    request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authorizationToken.ToString());

                // The two using blocks dispose the response and its content once the status and
                // text have been read.
                using (var response = await client.SendAsync(request, token))
                using (var responseContent = ApiRequest<T>.GetContent(response))
                {
                    // Parse and load response
                    StatusResponse<T> resp = new StatusResponse<T>();
                    resp.StatusCode = response.StatusCode;
                    // IsError starts false and is raised only by the branches below.
                    resp.IsError = false;

                    JObject o = null;
                    string responseString;

                    // The body is read as text for every status, so each branch can parse it as it
                    // needs.
                    string r = await responseContent.ReadAsStringAsync();
                    responseString = r;

                    switch (resp.StatusCode)
                    {
                        // Both success codes deserialize the body into T; a body that does not fit
                        // T throws and ends in the catch.
                        case HttpStatusCode.Created:
                        case HttpStatusCode.OK:
                            resp.Content = JsonConvert.DeserializeObject<T>(responseString);
                            break;
                        // A 401 ignores the body and uses a fixed message.
                        case HttpStatusCode.Unauthorized:
                            resp.IsError = true;
                            resp.Message = "User login has expired or is invalid.";
                            break;
                        case HttpStatusCode.BadRequest:
                            resp.IsError = true;
                            // Try to extract API error message
                            if (!string.IsNullOrWhiteSpace(responseString))
                            {
                                // The body must be a JSON object here; an array or plain text
                                // makes JObject.Parse throw, and the catch turns that into a 500
                                // response.
                                o = JObject.Parse(responseString);
                                if (o.ContainsKey("message") && !string.IsNullOrWhiteSpace((string)o["message"]))
                                    resp.Message = (string)o["message"];
                            }
                            else
                            {
                                resp.Message = "";
                            }
                            break;
                        // Unlisted statuses set IsError only when the status is not a success
                        // code.
                        default:
                            // For example, 204 with an empty body gives IsError false and an empty
                            // Message, with Content left at default; 404 with {"message":"Not
                            // found"} gives IsError true and Message Not found.
                            resp.IsError = !response.IsSuccessStatusCode;
                            // Try to extract API error message
                            if (!string.IsNullOrWhiteSpace(responseString))
                            {
                                o = JObject.Parse(responseString);
                                if (o.ContainsKey("message") && !string.IsNullOrWhiteSpace((string)o["message"]))
                                    resp.Message = (string)o["message"];
                            }
                            else
                            {
                                resp.Message = "";
                            }


                            break;
                        // Case order does not matter in a C# switch, so 500 still gets this fixed
                        // message even though it is written after default.
                        case HttpStatusCode.InternalServerError:
                            resp.IsError = true;
                            resp.Message = "An Internal error has occurred";
                            break;
                    }
                    request.Dispose();
                    return resp;
                }
            }
            catch (Exception ex)
            {
                // The exception text goes to the console, and the caller gets a response object in
                // place of the exception.
                Console.Write(ex.ToString());

                // This 500 is set locally, not sent by the server, and IsError keeps its default
                // of false; Message joins the outer and inner messages with a space, so it ends in
                // a space when there is no inner exception.
                return new StatusResponse<T>
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    Message = ex.Message + " " + ex.InnerException?.Message,
                    Content = default
                };
            }
        }

        /// <summary>
        /// With this default no token is sent; subclasses that need authorization override it.
        /// </summary>
        protected virtual string GetAuthToken()
        {
            return "";
        }

        /// <summary>
        /// Builds request URI. Overwrite in subclasses to change request endpoint etc.
        /// </summary>
        /// <returns></returns>
        protected virtual UriBuilder GetUriBuilder()
        {
            // Only the scheme and host are set here; each subclass sets Path on the returned
            // builder after calling this.
            UriBuilder ub = new UriBuilder
            {
                Scheme = "https",
                Host = App.Host
            };

            HttpMethod method = GetHttpMethod();

            // If this is a GET request
            if (method == HttpMethod.Get)
                ub.Query = GetUriBuilderQueryString();

            return ub;
        }

        /// <summary>
        /// Joins URL-encoded pairs with &amp;. For example, id 5 and name a b become
        /// id=5&amp;name=a+b, and an empty dictionary gives an empty string.
        /// </summary>
        protected virtual string GetUriBuilderQueryString()
        {
            var query = GetQueryParameters();

            string queryString = "";

            foreach (KeyValuePair<string, string> pair in query)
            {
                queryString += (!string.IsNullOrWhiteSpace(queryString) ? "&" : "") +
                    HttpUtility.UrlEncode(pair.Key) + "=" + HttpUtility.UrlEncode(pair.Value);
            }
            return queryString;
        }

        /// <summary>
        /// Parameters to be passed for a GET request
        /// </summary>
        /// <returns></returns>
        protected virtual Dictionary<string, string> GetQueryParameters()
        {
            return this.ToDictionary();
        }

        /// <summary>
        /// HTTP Method to use for this request. Defaults to POST.
        /// </summary>
        /// <returns></returns>
        protected virtual HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }

        /// <summary>
        /// Parameters to be passed for POST or PUT requests
        /// </summary>
        /// <returns></returns>
        protected virtual HttpContent GetHttpContent()
        {
            // Serializes the whole object, so every public property a subclass declares, read-only
            // ones included, goes into the body unless it is marked JsonIgnore.
            var json = JsonConvert.SerializeObject(this);

            StringContent content = new StringContent(json,
                    Encoding.UTF8, "application/json");

            return content;
        }
    }

}
