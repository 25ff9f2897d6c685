/*
 * Two-level envelope: the outer batches property wraps a Batches object, and that object's own
 * batches list holds the headers along with status and error fields.
 */
using System.Collections.Generic;

namespace PelvoFen.Models
{
    public class BatchesAll
    {
        public Batches batches { get; set; }

        public class Batches
        {
            public List<BatchHeader> batches { get; set; }
            public object error { get; set; }
            public int status { get; set; }
            public object errors { get; set; }
            public object transactionKey { get; set; }
        }
    }
}
