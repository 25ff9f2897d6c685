/*
 * Describes the JSON body that creates a time study and its attached media. CreateTimeStudyRequest
 * goes through the shared ApiRequest dispatch as a POST to api/timestudy/create. Every public
 * property is serialized into the body, including each Media entry, and a successful reply is read
 * as GetTimeStudyResponse. CreateTimeStudyMediaRequest only carries data, and its byte arrays go
 * out as base64 text, as Json.NET writes byte arrays.
 */
namespace PelvoFen.Api.Requests
{
    using PelvoFen.Api.Responses;
    using PelvoFen.Helpers;
    using System;
    using System.Collections.Generic;

    public class CreateTimeStudyRequest : ApiRequest<GetTimeStudyResponse>
    {
        public CreateTimeStudyRequest()
        {
            // Media starts as an empty list so callers can add entries at once, and the body
            // carries [] rather than null unless the list is replaced.
            Media = new List<CreateTimeStudyMediaRequest>();
        }

        public int LineID { get; set; }
        public int AcardHeaderId { get; set; }
        public string CreatedBy { get; set; }
        public DateTime Date { get; set; }
        public int NumberOfWorkers { get; set; }
        public int SecondsOfWork { get; set; }
        public int Hours { get; set; }
        public int Minutes { get; set; }
        public int Seconds { get; set; }
        public string Notes { get; set; }
        public decimal Quantity { get; set; }
        public decimal Packages { get; set; }

        public List<CreateTimeStudyMediaRequest> Media { get; set; }
        public int WorkcenterId { get; set; }
        public int StatusId { get; set; }
        public bool DeductLunch { get; set; }
        public DateTime? StartDateTime { get; set; }
        public DateTime? EndDateTime { get; set; }
        public string AcardNumber { get; set; }
        public string IntlPart { get; set; }
        public string PONumber { get; set; }

        public int ContainerId { get; set; }

        protected override string GetAuthToken()
        {
            // Dispatch adds a Bearer Authorization header only when this returns non-empty text,
            // so an empty stored token sends the request without one.
            object authorizationToken = Settings.GetAuthToken();
            // if not null, return token
            if (!string.IsNullOrEmpty(authorizationToken.ToString()))
                return authorizationToken.ToString();

            return "";
        }

        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder ub = base.GetUriBuilder();
            ub.Path = "api/timestudy/create";
            return ub;
        }
    }

    /// <summary>
    /// Media entry for a time study; ImageSource is only for the preview and is not sent.
    /// </summary>
    public class CreateTimeStudyMediaRequest
    {
        public string PublicId { get; set; }
        public string Url { get; set; }
        public byte[] PhotoData { get; set; }
        public byte[] VideoData { get; set; }
        public string FileExtension { get; set; }
        public string FileName { get; set; }
        public string Thumbnail { get; set; }
        public bool ShowThumbnail { get; set; }

        /// <summary>
        /// Read-only mirror of ShowThumbnail; Json.NET still writes get-only public properties, so
        /// it is sent in the body as well.
        /// </summary>
        public bool HideThumbnail 
        {
            get
            {
                return !ShowThumbnail;
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public Xamarin.Forms.ImageSource ImageSource { get; set; }
    }
}
