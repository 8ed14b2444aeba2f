/*
 * A view model that looks up records for an entered number through ITruckStatus, using the history
 * "0", pointer "L" and the stored location. Each search replaces containerRecords with the
 * results, shows a loading dialog that names the plate number during the call, and reports any
 * failure with a "Truck Status" alert. A search is skipped while IsBusy is set.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using Acr.UserDialogs;

using VelriVan.Services;
using VelriVan.Services.Interface;
using VelriVan.Views;
using VelriVan.Models;
using System.Collections.ObjectModel;

namespace VelriVan.ViewModels
{
    public class TruckStatusView : BaseView
    {
        /// <summary>
        /// Resolved on every access; when no implementation is registered, each read builds a new
        /// TruckStatusService.
        /// </summary>
        public ITruckStatus<ContainerRecord> truckStatus => DependencyService.Get<ITruckStatus<ContainerRecord>>() ?? new TruckStatusService();        
        private ObservableCollection<ContainerRecord> _containerRecords = new ObservableCollection<ContainerRecord>();

        public ObservableCollection<ContainerRecord> containerRecords
        {
            get { return _containerRecords; }
            set { SetProperty(ref _containerRecords, value); }
        }

        public Xamarin.Forms.Command SearchItemsCommand { get; set; }

        private string _containerNumber;

        public string containerNumber
        {
            get { return _containerNumber; }
            set { SetProperty(ref _containerNumber, value); }
        }

        public TruckStatusView()
        {
            containerRecords = new ObservableCollection<ContainerRecord>();
            SearchItemsCommand = new Xamarin.Forms.Command(async () => await ExecuteSearchItemsCommand());
        }

        /// <summary>
        /// Runs the lookup for containerNumber; the catch covers failures in building the
        /// parameters, reading the stored location and the service call itself.
        /// </summary>
        private async Task ExecuteSearchItemsCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            try
            {
                ContainerRecordParams containerRecordParams = new ContainerRecordParams();
                // Uppercased before sending; a null entry throws and the catch shows an alert.
                containerRecordParams.CN = containerNumber.ToUpper();
                containerRecordParams.HIS = "0";
                containerRecordParams.POINTER = "L";
                // A missing stored location becomes 0 through Convert.ToInt32, while a value that
                // is not numeric throws into the catch.
                containerRecordParams.Location = Convert.ToInt32(await SecureStorage.GetAsync("Location"));
                // Cleared before the lookup, so after a failure the list is empty rather than
                // showing the previous number's records.
                containerRecords.Clear();

                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.ShowLoading("Checking Plate Number " + containerNumber + " ..", MaskType.Black);
                });

                // The continuation hides the loading dialog and passes a failed lookup on to the catch.
                await Task.Run(async () =>
                {
                    var items = await truckStatus.GetSearchItemsAsync(containerRecordParams);
                    // A new collection is assigned rather than the cleared one being filled, and
                    // this happens from the background task.
                    containerRecords = new System.Collections.ObjectModel.ObservableCollection<ContainerRecord>(items);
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
                ShowAlert("Something went wrong, please try again.", "Truck Status");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }

}
