/*
 * One service line of a request for service, held in RFSHeader's observable rfsDetails list.
 */
namespace VelriVan.Models
{
    public class RFSDetails
    {
        public string rfsNumber { get; set; }
        public string lineNumber { get; set; }
        public string serviceCode { get; set; }
        public string serviceDescription { get; set; }
        public string quantityVolume { get; set; }
        public string createBy { get; set; }
    }
}
