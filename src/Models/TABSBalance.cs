/*
 * One invoice's receipt amount and balance from the TABS current balances call.
 */
namespace VelriVan.Models
{
    public class TABSBalance
    {
        public string InvoiceNumber { get; set; }
        public string ORAmount { get; set; }
        public string ORBalance { get; set; }
    }
}
