using System.Collections.Generic;

namespace PelvoFen.Models
{
    /// <summary>
    /// The material transactions of an A-card.
    /// </summary>
    public class TransactionResponse
    {
        public List<Transaction> Transactions { get; set; } = new List<Transaction>();
    }
}
