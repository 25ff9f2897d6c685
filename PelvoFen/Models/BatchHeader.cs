/*
 * Header of an inventory batch that holds its detail lines. transactionTypeId is matched against
 * the BatchType enum to produce a readable label.
 */
using System;
using System.Collections.Generic;

namespace PelvoFen.Models
{
    public class BatchHeader
    {
        public enum BatchType : int
        {
            Unknown = 0,
            Acard = 1,
            Delivery = 2,
            Physical = 3,
            Adjustment = 4
        }


        public int id { get; set; }
        public DateTime batchDate { get; set; }
        public int transactionTypeId { get; set; }
        public string user { get; set; }
        public bool isProcessed { get; set; }
        public object memo { get; set; }
        public string BatchTypeDescription 
        {
            get
            {
                // Only ids 2 and 3 have their own label; every other id, such as 4, reads
                // "Unknown".
                switch(transactionTypeId)
                {
                    case (int)BatchType.Delivery:
                        return "Delivery";
                    case (int)BatchType.Physical:
                        return "Physical";
                    default: 
                        return "Unknown";
                }
            }
        }
        public List<BatchDetail> details { get; set; }
    }
}
