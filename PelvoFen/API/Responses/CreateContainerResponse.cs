/*
 * Holds a created container's ContainerId, PartNo, Description and IntlPart.
 */
namespace PelvoFen.Api.Responses
{
    public class CreateContainerResponse
    {
        public int ContainerId { get; set; }
        public string PartNo { get; set; }
        public string Description { get; set; }
        public string IntlPart { get; set; }
    }
}
