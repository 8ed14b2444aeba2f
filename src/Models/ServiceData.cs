/*
 * One service from RFSService's service list, with its tariff rates.
 */
namespace VelriVan.Models
{
    public class ServiceData
    {
        public string serviceCode { get; set; }
        public string serviceDescription { get; set; }
        public string tariffRates { get; set; }
    }
}
