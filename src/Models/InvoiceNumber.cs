/*
 * One invoice found by the IInvoiceNumber search, with its number, creation date and status.
 */
namespace VelriVan.Models
{
    public class InvoiceNumber
    {
        public string invoiceNumber { get; set; }
        public string createDate { get; set; }
        public string invoiceStatus { get; set; }
    }
}
