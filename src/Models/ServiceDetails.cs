/*
 * One billed service line for a container, with quantity, rate, unit and amounts as strings, plus
 * reefer plug-in and plug-out values.
 */
namespace VelriVan.Models
{
    public class ServiceDetails
    {
        public string serviceDescription { get; set; }
        public string containerNumber { get; set; }
        public string quantityVol { get; set; }
        public string Total { get; set; }
        public string tariffRate { get; set; }
        public string unitCode { get; set; }
        public string totAmount { get; set; }
        public string reeferPlugIn { get; set; }
        public string reeferPlugOut { get; set; }
    }
}
