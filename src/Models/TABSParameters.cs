/*
 * TABS query body: the TIN, a date range and the location.
 */
namespace VelriVan.Models
{
    public class TABSParameters
    {
        public string TIN { get; set; }
        public string dateFrom { get; set; }
        public string dateTo { get; set; }
        public int Location { get; set; }
    }
}
