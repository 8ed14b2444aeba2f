/*
 * Body for IDemurrageValidity's update call, tying a container and plate number to a location and
 * user.
 */
namespace VelriVan.Models
{
    public class DemurrageValidity
    {
        public string containerNumber { get; set; }
        public int Location { get; set; }
        public string mobileUser { get; set; }
        public string plateNumber { get; set; }
        public string sleirDate { get; set; }
    }
}
