/*
 * One TABS booking row: reference, booked date, container, in-gate time and transaction type.
 */
namespace VelriVan.Models
{
    public class TABSTransactions
    {
        public string BookReferenceNo { get; set; }
        public string BookedDate { get; set; }
        public string ContainerNo { get; set; }
        public string InGateDateTime { get; set; }
        public string TransactionType { get; set; }
    }
}
