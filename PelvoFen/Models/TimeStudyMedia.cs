using PelvoFen.Api.Requests;

namespace PelvoFen.Models
{
    /// <summary>
    /// A photo or video of a study: the media entry that creating a study sends.
    /// </summary>
    public class TimeStudyMedia : CreateTimeStudyMediaRequest
    {
    }
}
