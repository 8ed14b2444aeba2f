/*
 * Invoice returned by IInvoiceNumber's detail call: a header with broker, customer and total, and
 * one InvoiceDetail per billed service carrying quantity, unit, rate, days and line amount, all as
 * strings.
 */
using System.Collections.Generic;

namespace VelriVan.Models
{
    public class InvoiceHeader
    {
        public string brokerName { get; set; }
        public string customerName { get; set; }
        public string invAmount { get; set; }
        public List<InvoiceDetail> invoiceDetails { get; set; }
    }

    public class InvoiceDetail
    {
        public string serviceDesc { get; set; }
        public string quantityVol { get; set; }
        public string unitCode { get; set; }
        public string tariffRate { get; set; }
        public string numberDays { get; set; }
        public string totAmount { get; set; }
    }
}
