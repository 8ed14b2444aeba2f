/*
 * Date range and location posted by the vessel schedule inquiry.
 */
namespace VelriVan.Models
{
    public class QueryDateRange
    {
        public string dateFrom { get; set; }
        public string dateTo { get; set; }
        public int Location { get; set; }
    }
}
