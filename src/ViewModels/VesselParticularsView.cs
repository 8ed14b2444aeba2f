/*
 * Shows a vessel's details, taken at construction from the "VesselDetails" application property
 * when that entry exists.
 */
using Xamarin.Forms;

using VelriVan.Services;
using VelriVan.Services.Interface;
using VelriVan.Views;
using VelriVan.Models;

namespace VelriVan.ViewModels
{
    public class VesselParticularsView : BaseView
    {
        private VesselHeader _vesselHeader = new VesselHeader();

        public VesselHeader vesselHeader
        {
            get { return _vesselHeader; }
            set { SetProperty(ref _vesselHeader, value); }
        }

        public VesselParticularsView()
        {
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("VesselDetails"))
            {                
                // The cast gives null when the stored value is not a VesselHeader, which replaces
                // the default empty header.
                vesselHeader = Xamarin.Forms.Application.Current.Properties["VesselDetails"] as VesselHeader;
            }
        }
    }
}
