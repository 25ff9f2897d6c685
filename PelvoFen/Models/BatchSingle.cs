/*
 * Envelope for one returned BatchHeader, with a status code and untyped error and key fields.
 */
namespace PelvoFen.Models
{
    public class BatchSingle
    {
        public BatchHeader batch { get; set; }
        public object error { get; set; }
        public int status { get; set; }
        public object errors { get; set; }
        public object transactionKey { get; set; }
    }
}
