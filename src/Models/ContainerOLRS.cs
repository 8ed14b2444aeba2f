/*
 * Plain record of one container's location and its four hold or stop flags, each kept as a string.
 */
namespace VelriVan.Models
{
    public class ContainerOLRS
    {
        public string ContainerNo { get; set; }
        public string Location { get; set; }
        public string RedExamination { get; set; }
        public string XRayHold { get; set; }
        public string DutyStop { get; set; }
        public string SpecialStop { get; set; }
    }
}
