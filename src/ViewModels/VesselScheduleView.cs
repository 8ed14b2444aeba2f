/*
 * A view model that searches vessel schedules between dateFrom and dateTo through IVesselInquiry,
 * together with the location kept in SecureStorage. Results replace vesselHeaders, a loading
 * dialog shows during the call, and any failure ends in a "Vessel Schedule" alert. A search is
 * skipped while IsBusy is set.
 */
using System;
using Xamarin.Forms;
using Xamarin.Essentials;
using Acr.UserDialogs;

using System.Diagnostics;
using System.Threading.Tasks;
using VelriVan.Services;
using VelriVan.Services.Interface;
using VelriVan.Views;
using VelriVan.Models;
using System.Collections.ObjectModel;

namespace VelriVan.ViewModels
{
    public class VesselScheduleView : BaseView
    {
        /// <summary>
        /// Resolved on every access; when no implementation is registered, each read builds a new
        /// VesselInquiryService.
        /// </summary>
        public IVesselInquiry<VesselHeader> vesselInquiry => DependencyService.Get<IVesselInquiry<VesselHeader>>() ?? new VesselInquiryService();

        private ObservableCollection<VesselHeader> _vesselHeaders = new ObservableCollection<VesselHeader>();

        public ObservableCollection<VesselHeader> vesselHeaders
        {
            get { return _vesselHeaders; }
            set { SetProperty(ref _vesselHeaders, value); }
        }

        public Xamarin.Forms.Command SearchItemsCommand { get; set; }

        /// <summary>
        /// Both ends start at the time of construction, so the first search covers the current day;
        /// only the date part is sent.
        /// </summary>
        private DateTime _dateFrom = DateTime.Now;

        public DateTime dateFrom
        {
            get { return _dateFrom; }
            set { SetProperty(ref _dateFrom, value); }
        }

        private DateTime _dateTo = DateTime.Now;

        public DateTime dateTo
        {
            get { return _dateTo; }
            set { SetProperty(ref _dateTo, value); }
        }

        public VesselScheduleView()
        {
            vesselHeaders = new ObservableCollection<VesselHeader>();
            SearchItemsCommand = new Xamarin.Forms.Command(async () => await ExecuteSearchItemsCommand());
        }

        private async Task ExecuteSearchItemsCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            try
            {
                // Dates are sent as yyyy-MM-dd text; a missing stored location converts to 0, and
                // a value that is not numeric throws into the catch.
                QueryDateRange queryDateRange = new QueryDateRange
                {
                    dateFrom = dateFrom.ToString("yyyy-MM-dd"),
                    dateTo = dateTo.ToString("yyyy-MM-dd"),
                    Location = Convert.ToInt32(await SecureStorage.GetAsync("Location"))
                };
                // Cleared before the call, so a failed search leaves the list empty.
                vesselHeaders.Clear();

                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.ShowLoading("Looking for Vessel Schedules ..", MaskType.Black);
                });

                // The continuation hides the loading dialog and passes a failure on to the catch.
                await Task.Run(async () =>
                {
                    var items = await vesselInquiry.GetSearchItemsAsync(queryDateRange);
                    // Assigns a new collection from the background task instead of filling the
                    // cleared one.
                    vesselHeaders = new ObservableCollection<VesselHeader>(items);

                }).ContinueWith(result =>
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        UserDialogs.Instance.HideLoading();
                    });
                    result.GetAwaiter().GetResult();
                });
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                ShowAlert("Something went wrong, please try again.", "Vessel Schedule");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
