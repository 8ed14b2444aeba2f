/*
 * Query body posted by the container, truck, demurrage and RFS lookups.
 */
namespace VelriVan.Models
{
    public class ContainerRecordParams
    {
        public string CN { get; set; }
        public string HIS { get; set; }
        public string POINTER { get; set; }
        public int Location { get; set; }
    }
}
