/*
 * One customer row returned by RFSService's customer list lookup.
 */
namespace VelriVan.Models
{
    public class CustomerData
    {
        public string customerCode { get; set; }
        public string customerName { get; set; }
        public string address { get; set; }
    }
}
