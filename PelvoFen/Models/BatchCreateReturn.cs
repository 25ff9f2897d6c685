/*
 * Result of a batch creation: the returned batchId, a status code, and untyped error and key
 * fields.
 */
namespace PelvoFen.Models
{
    public class BatchCreateReturn
    {
        public int batchId { get; set; }
        public object error { get; set; }
        public int status { get; set; }
        public object errors { get; set; }
        public object transactionKey { get; set; }
    }
}
