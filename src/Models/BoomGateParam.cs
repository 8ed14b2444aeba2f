/*
 * Request body for IBrokerPreEntryCheck's override call, naming the booth, container, address,
 * remarks and user.
 */
namespace VelriVan.Models
{
    public class BoomGateParam
    {
        public string BoothName { get; set; }
        public string ContainerNumber { get; set; }
        public string IPAddress { get; set; }
        public string Remarks { get; set; }
        public string UserName { get; set; }
    }
}
