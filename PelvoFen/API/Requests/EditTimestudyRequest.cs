/*
 * Carries a full time study edit, including its media and detail lines, sent as a JSON PUT to
 * api/timestudy with a successful reply read as a string. Clone gives a separate copy by
 * round-tripping the object through Json.NET, so a caller can change the copy and keep the
 * original.
 */
namespace PelvoFen.Api.Requests
{
    using PelvoFen.Api.Responses;
    using PelvoFen.Helpers;
    using PelvoFen.Models;
    using System;
    using System.Collections.Generic;

    public class EditTimestudyRequest : ApiRequest<string>
    {
        /// <summary>
        /// Both lists start empty, so callers can add to them at once and the body carries []
        /// instead of null.
        /// </summary>
        public EditTimestudyRequest()
        {
            Details = new List<TimeStudyDetail>();
            Media = new List<TimeStudyMedia>();
        }

        public int Id { get; set; }
        public int LineID { get; set; }
        /// <summary>
        /// Nullable but preset to 0, so an untouched request sends 0 rather than null; RecipeId
        /// works the same way.
        /// </summary>
        public int? ContainerId { get; set; } = 0;
        public string ContainerPartNo { get; set; } = "";
        public int? RecipeId { get; set; } = 0;
        public DateTime Date { get; set; }
        public int NumberOfWorkers { get; set; }
        public int SecondsOfWork { get; set; }
        public int StatusId { get; set; }
        public string Notes { get; set; }
        public string CreatedBy { get; set; }
        public string IntlPart { get; set; }
        public string AcardNumber { get; set; }
        public string PONum { get; set; }
        public decimal Quantity { get; set; }
        public float PkgQtyProd { get; set; }
        public float SecondsPerPkg { get; set; }
        public int ACardHeaderId { get; set; }
        public decimal Packages { get; set; }
        public int WorkcenterId { get; set; }
        public bool DeductLunch { get; set; }
        public DateTime? StartDateTime { get; set; }
        public DateTime? EndDateTime { get; set; }
        public int ContainerQty { get; set; }
        public bool FromOffline { get; set; }
        public int WoodshopId { get; set; }

        public List<TimeStudyMedia> Media { get; set; }
        public List<TimeStudyDetail> Details { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            UriBuilder ub = base.GetUriBuilder();
            ub.Path = "api/timestudy";
            return ub;
        }

        protected override System.Net.Http.HttpMethod GetHttpMethod()
        {
            return System.Net.Http.HttpMethod.Put;
        }


        /// <summary>
        /// The clone gets new lists and new element objects, so later edits do not reach the
        /// original; only what Json.NET writes and reads back is copied.
        /// </summary>
        public EditTimestudyRequest Clone()
        {
            string clone = Newtonsoft.Json.JsonConvert.SerializeObject(this);
            return Newtonsoft.Json.JsonConvert.DeserializeObject<EditTimestudyRequest>(clone);
        }
    }
}
