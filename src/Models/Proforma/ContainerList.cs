/*
 * Per-container line shared by the Arrastre, Reefer and Storage models; Min6 and totalHours are
 * strings starting at "0".
 */
namespace VelriVan.Models.Proforma
{
    public class ContainerList
    {
        public string containerNumber { get; set; }
        public string Min6 { get; set; } ="0";
        public string commodityType { get; set; }
        public string totalHours { get; set; } = "0";
        public string containerSize { get; set; }
        public string isoCode { get; set; }
        public string reeferPlugOut { get; set; }
    }
}
