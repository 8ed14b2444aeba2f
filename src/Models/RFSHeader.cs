using System.Collections.ObjectModel;
using VelriVan.ViewModels;

namespace VelriVan.Models
{
    /// <summary>
    /// Derives from BaseView, as VesselHeader does, so the form sees the remarks and service lines
    /// change.
    /// </summary>
    public class RFSHeader : BaseView
    {
        public string registryNumber { get; set; }
        public string containerNumber { get; set; }
        public string Size { get; set; }
        public string customerCode { get; set; }

        private string _remarks;
        public string remarks
        {
            get { return _remarks; }
            set { SetProperty(ref _remarks, value); }
        }

        private ObservableCollection<RFSDetails> _rfsDetails;
        public ObservableCollection<RFSDetails> rfsDetails
        {
            get { return _rfsDetails; }
            set { SetProperty(ref _rfsDetails, value); }
        }
    }
}
