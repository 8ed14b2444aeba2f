/*
 * Backs a screen that looks up a container's demurrage validity and then updates it. The search
 * command sends the upper-cased container number and the stored Location to the service and shows
 * the rows it returns. It also prefills plateNumber and validityDate from the rows labelled "Plate
 * Number" and "Current Validity Date". The update command asks for confirmation, then sends those
 * three fields with the stored user name and handles the returned rows the same way. Both commands
 * share IsBusy, so neither starts while the other runs, and both report a failure as one generic
 * alert.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Linq;
using VelriVan.Services;
using Xamarin.Forms;
using Acr.UserDialogs;
using Xamarin.Essentials;
using VelriVan.Models;
using VelriVan.Services.Interface;

namespace VelriVan.ViewModels
{
    public class DemurrageValidityView : BaseView
    {
        /// <summary>
        /// Each read calls DependencyService.Get. When no implementation is registered it builds a
        /// new DemurrageValidityService, so search and update can each work with a separate
        /// instance.
        /// </summary>
        public IDemurrageValidity<ContainerRecord> demurrageValidityService => DependencyService.Get<IDemurrageValidity<ContainerRecord>>() ?? new DemurrageValidityService();

        public ObservableCollection<ContainerRecord> containerRecords
        {
            get => _containerRecords;
            set => SetProperty(ref _containerRecords, value);
        }

        private ObservableCollection<ContainerRecord> _containerRecords = new ObservableCollection<ContainerRecord>();

        public Command SearchItemsCommand { get; set; }
        public Command UpdateItemsCommand { get; set; }

        private string _containerNumber;
        private string _plateNumber;
        /// <summary>
        /// Starts at the moment the view model is created, so the date field shows the current day
        /// and time until a search or an update fills it from returned rows.
        /// </summary>
        private DateTime _validityDate = DateTime.Now;

        public string containerNumber
        {
            get => _containerNumber;
            set => SetProperty(ref _containerNumber, value);
        }

        public string plateNumber
        {
            get => _plateNumber;
            set => SetProperty(ref _plateNumber, value);
        }

        public DateTime validityDate
        {
            get => _validityDate;
            set => SetProperty(ref _validityDate, value);
        }

        public DemurrageValidityView()
        {
            containerRecords = new ObservableCollection<ContainerRecord>();
            SearchItemsCommand = new Command(async () => await ExecuteSearchItemsCommand());
            UpdateItemsCommand = new Command(async () => await ExecuteUpdateItemsCommand());
        }

        async Task ExecuteSearchItemsCommand()
        {
            // IsBusy is shared with the update command, so a tap on either command while one is
            // running is dropped, not queued.
            if (IsBusy) return;

            IsBusy = true;

            try
            {
                ContainerRecordParams containerRecordParams = new ContainerRecordParams();

                // Throws when containerNumber is null; the catch then shows an alert.
                containerRecordParams.CN = containerNumber.ToUpper();
                containerRecordParams.HIS = "0";
                containerRecordParams.POINTER = "L";
                // SecureStorage gives null for a missing Location, and Convert.ToInt32 turns null
                // into 0, so a missing location is sent as 0 instead of throwing.
                containerRecordParams.Location = Convert.ToInt32(await SecureStorage.GetAsync("Location"));

                // Clearing the bound collection empties the list on screen at once. The results
                // arrive later as a new collection assigned through the property.
                containerRecords.Clear();

                // BeginInvokeOnMainThread only queues the dialog. The HideLoading call is queued
                // later on the same main thread, so the hide cannot run before the show.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => UserDialogs.Instance.ShowLoading("Searching for Container Number " + containerNumber + " ..", MaskType.Black));

                await Task.Run(async () =>
                {
                    var items = await demurrageValidityService.GetSearchItemsAsync(containerRecordParams);
                    // Wrapping the result in a new collection and assigning it through the setter
                    // replaces the bound list in one step, instead of adding rows one at a time.
                    containerRecords = new ObservableCollection<ContainerRecord>(items);

                    if (containerRecords != null)
                    {
                        if (containerRecords.Count > 0)
                        {
                            // Rows are label/value pairs: ColumnValue is matched exactly against
                            // the label and DataValue carries the value. When a label is absent,
                            // the field keeps what the user or an earlier search left in it.
                            if (containerRecords.FirstOrDefault(x=> x.ColumnValue == "Plate Number") != null)
                            {
                                plateNumber = containerRecords.FirstOrDefault(x => x.ColumnValue == "Plate Number").DataValue;
                            }
                            if (containerRecords.FirstOrDefault(x => x.ColumnValue == "Current Validity Date") != null)
                            {
                                // Convert.ToDateTime parses with the current culture. Text it
                                // cannot parse throws FormatException, which ends the search and
                                // reaches the catch below.
                                validityDate = Convert.ToDateTime(containerRecords.FirstOrDefault(x => x.ColumnValue == "Current Validity Date").DataValue);
                            }
                        }
                    }
                }).ContinueWith((result) =>
                {
                    // The continuation runs after the lookup whether it succeeded or failed, so
                    // the hide is queued in both cases. GetResult then rethrows any lookup
                    // exception, which faults the continuation, so the outer await throws into the
                    // catch.
                    Device.BeginInvokeOnMainThread(() => { UserDialogs.Instance.HideLoading(); });
                    result.GetAwaiter().GetResult();
                });


            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                ShowAlert("Something went wrong, please try again.", "Demurrage Validity");
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task ExecuteUpdateItemsCommand()
        {
            if (IsBusy) return;

            IsBusy = true;

            try
            {
                // IsBusy is already set while the confirmation dialog is open, so both commands
                // stay blocked until the user answers. Declining skips everything else and only
                // clears IsBusy in finally.
                if (await ConfirmMessage("Are you sure you want to update the Demurrage Validity?", "Demurrage Validity") == true)
                {
                    DemurrageValidity demurrageValidity = new DemurrageValidity();

                    demurrageValidity.containerNumber = containerNumber.ToUpper();
                    demurrageValidity.Location = Convert.ToInt32(await SecureStorage.GetAsync("Location"));
                    demurrageValidity.mobileUser = await SecureStorage.GetAsync("UserName");
                    // The plate number is upper-cased as well, so a null plate number throws here,
                    // after confirmation, and produces the same alert.
                    demurrageValidity.plateNumber = plateNumber.ToUpper();
                    // Only the date part is sent, as a four-digit year, two-digit month and
                    // two-digit day joined by hyphens; the time of day held in validityDate is
                    // dropped.
                    demurrageValidity.sleirDate = validityDate.ToString("yyyy-MM-dd");

                    containerRecords.Clear();

                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() => UserDialogs.Instance.ShowLoading("Updating Container Number " + containerNumber + " ..", MaskType.Black));

                    await Task.Run(async () =>
                    {
                        var items = await demurrageValidityService.UpdateItemsAsync(demurrageValidity);
                        // The update returns rows in the same label/value shape as the search, so
                        // the same two labels refresh the plate number and validity date shown
                        // after saving.
                        containerRecords = new ObservableCollection<ContainerRecord>(items);

                        if (containerRecords != null)
                        {
                            if (containerRecords.Count > 0)
                            {
                                if (containerRecords.FirstOrDefault(x => x.ColumnValue == "Plate Number") != null)
                                {
                                    plateNumber = containerRecords.FirstOrDefault(x => x.ColumnValue == "Plate Number").DataValue;
                                }
                                if (containerRecords.FirstOrDefault(x => x.ColumnValue == "Current Validity Date") != null)
                                {
                                    validityDate = Convert.ToDateTime(containerRecords.FirstOrDefault(x => x.ColumnValue == "Current Validity Date").DataValue);
                                }
                            }
                        }
                    }).ContinueWith((result) =>
                    {
                        Device.BeginInvokeOnMainThread(() => { UserDialogs.Instance.HideLoading(); });
                        result.GetAwaiter().GetResult();
                    });
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                ShowAlert("Something went wrong, please try again.", "Demurrage Validity");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
