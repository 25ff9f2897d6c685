/*
 * One line of an inventory batch: item, quantity, cost and dimensions split into feet and inches.
 * It also holds view fields for row color, transaction type, consolidation use and on-hand amount.
 */
namespace PelvoFen.Models
{
    public class BatchDetail
    {
        public int id { get; set; }
        public int batchId { get; set; }
        public System.DateTime dateEntered { get; set; }
        public int inventoryId { get; set; }
        public string description { get; set; }
        public float qty { get; set; }
        public string memo { get; set; }

        public decimal cost { get; set; }

        public float lengthft { get; set; }

        public float lengthin { get; set; }

        public float widthft { get; set; }

        public float widthin { get; set; }
        /// <summary>
        /// Defaults to "Transparent". Because this is an auto-property, changing it raises no
        /// binding event.
        /// </summary>
        public string backgroundColor { get; set; } = "Transparent";
        
        public string TransactionType { get; set; }
       
        public bool UsedInConsolidate { get; set; }
        public decimal OnHand { get; set; }

    }
}
