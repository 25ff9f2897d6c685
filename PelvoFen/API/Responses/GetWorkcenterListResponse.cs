/*
 * Reply shape holding the list of workcenters read from JSON.
 */
namespace PelvoFen.Api.Responses
{
    using PelvoFen.Models;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public class GetWorkcenterListResponse
    {
        public List<WorkCenter> Workcenters { get; set; }

    }
}
