/*
 * Vessel header with its container records; the record list is assigned through BaseView's
 * SetProperty.
 */
using VelriVan.ViewModels;
using System.Collections.Generic;

namespace VelriVan.Models
{
    public class VesselHeader : BaseView
    {
        public string VesselName { get; set; }
        public string VesselOperator { get; set; }
        public string RegistryNumber { get; set; }
        public string VesselStatus { get; set; }
        public List<ContainerRecord> vesselDetails
        {
            get
            {
                return _vesselDetails;
            }
            set
            {
                SetProperty(ref _vesselDetails, value);
            }
        }

        /// <summary>
        /// Starts empty, so the getter returns an empty list rather than null until something
        /// assigns another value.
        /// </summary>
        private List<ContainerRecord> _vesselDetails = new List<ContainerRecord>();
    }
}
