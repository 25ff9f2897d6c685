using System;
using System.Collections.Generic;

namespace PelvoFen.Models
{
    /// <summary>
    /// Inventory movements of a day, each with the on-hand quantity after it.
    /// </summary>
    public class InventoryTransactions
    {
        public List<Detail> Details { get; set; } = new List<Detail>();

        public class Detail
        {
            public DateTime dateEntered { get; set; }
            public decimal endOH { get; set; }
            public decimal transactionQty { get; set; }
            public int? timestudyId { get; set; }
        }
    }
}
