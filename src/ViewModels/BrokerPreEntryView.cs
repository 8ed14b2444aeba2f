/*
 * Backs a broker pre-entry screen that looks up one container record, loads a booth list and sends
 * a boom gate override for a container. Each operation follows the same path: it returns at once
 * if IsBusy is set, hides the result area and shows a loading dialog. It then calls the service on
 * a background task, hides the dialog in a continuation, and in finally clears IsBusy and shows
 * results again. The constructor's type argument picks which of these operations the screen sets
 * up. Location, SecurityCode and UserName come from SecureStorage; booth name and IP address come
 * from Application.Current.Properties.
 */
using VelriVan.Models;
using VelriVan.Services;
using VelriVan.Services.Interface;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;

using Xamarin.Forms;
using Acr.UserDialogs;

using Application = Xamarin.Forms.Application;
using Xamarin.Essentials;

namespace VelriVan.ViewModels
{
    public class BrokerPreEntryView : BaseView
    {
        /// <summary>
        /// This property is expression-bodied, so each read asks DependencyService again. When
        /// nothing is registered, each read builds a new BrokerPreEntryCheckService.
        /// </summary>
        public IBrokerPreEntryCheck<ContainerRecord> brokerPreEntryCheck => DependencyService.Get<IBrokerPreEntryCheck<ContainerRecord>>() ?? new BrokerPreEntryCheckService();

        /// <summary>
        /// Starts as an empty record so bindings have an object before any search. Each search or
        /// override replaces it with a fresh one before calling the service.
        /// </summary>
        private ContainerRecord _containerRecord = new ContainerRecord();

        public ContainerRecord containerRecord
        {
            get { return _containerRecord; }
            set { SetProperty(ref _containerRecord, value); }
        }

        /// <summary>
        /// Filled by the booth load in mode 1. Each load replaces the collection instead of adding
        /// to it.
        /// </summary>
        public ObservableCollection<ContainerRecord> containerRecords { get => _containerRecords; set => SetProperty(ref _containerRecords, value); }

        private ObservableCollection<ContainerRecord> _containerRecords = new ObservableCollection<ContainerRecord>();

        public Command SearchItemsCommand { get; set; }
        /// <summary>
        /// Created only in mode 2; in every other mode it stays null.
        /// </summary>
        public Command UpdateItemsCommand { get; set; }

        private string _containerNumber;
        public string containerNumber
        {
            get { return _containerNumber; }
            set { SetProperty(ref _containerNumber, value); }
        }

        private string _boothName;
        public string boothName
        {
            get { return _boothName; }
            set { SetProperty(ref _boothName, value); }
        }

        private string _ipAddress;
        public string ipAddress
        {
            get { return _ipAddress; }
            set { SetProperty(ref _ipAddress, value); }
        }

        private string _Remarks;
        public string Remarks
        {
            get { return _Remarks; }
            set { SetProperty(ref _Remarks, value); }
        }

        /// <summary>
        /// Typed by the user and compared with the code kept in secure storage before an override
        /// is sent.
        /// </summary>
        private string _SecurityCode;
        public string SecurityCode
        {
            get { return _SecurityCode; }
            set { SetProperty(ref _SecurityCode, value); }
        }

        /// <summary>
        /// Controls whether the result area shows: false while an operation runs, true afterwards
        /// whether the operation succeeded or failed.
        /// </summary>
        private bool _isVisible = false;
        public bool isVisible
        {
            get { return _isVisible; }
            set { SetProperty(ref _isVisible, value); }
        }

        /// <summary>
        /// type 0 offers search only. Type 1 also starts loading the booth list. Type 2 also
        /// creates the override command and restores the booth name and IP address saved under
        /// BoothName and IPAddress. Any other value acts like 0.
        /// </summary>
        public BrokerPreEntryView(int type = 0)
        {
            SearchItemsCommand = new Command(async () => await ExecuteSearchItemsCommand());

            switch (type)
            {
                case 0: break;
                case 1:
                    // Not awaited, so the constructor returns while the load runs. Any failure is
                    // reported through that method's own alert.
                    ExecuteLoadBoothCommand();
                    break;
                case 2:
                    UpdateItemsCommand = new Command(async () => await ExecuteUpdateItemsCommand());

                    if (Application.Current.Properties.ContainsKey("BoothName"))
                    {
                        boothName = Application.Current.Properties["BoothName"].ToString();
                    }

                    if (Application.Current.Properties.ContainsKey("IPAddress"))
                    {
                        ipAddress = Application.Current.Properties["IPAddress"].ToString();
                    }

                    break;
            }
        }

        async Task ExecuteSearchItemsCommand()
        {
            // One IsBusy flag guards all three operations, so a tap while any of them runs is
            // ignored.
            if (IsBusy)
                return;
            isVisible = false;
            IsBusy = true;

            try
            {
                ContainerRecordParams containerRecordParams = new ContainerRecordParams();
                // Throws on a null containerNumber; the catch shows an alert, and the result area
                // is shown.
                containerRecordParams.CN = containerNumber.ToUpper();
                containerRecordParams.HIS = "0";
                containerRecordParams.POINTER = "L";
                // A missing Location key yields null, which Convert.ToInt32 turns into 0. A
                // non-numeric value throws and ends in the alert.
                containerRecordParams.Location = Convert.ToInt32(await SecureStorage.GetAsync("Location"));

                // Cleared before the call so a failed search does not leave the previous container
                // on screen.
                containerRecord = new ContainerRecord();

                Device.BeginInvokeOnMainThread(() => UserDialogs.Instance.ShowLoading($"Searching for Container Number {containerNumber} ..", MaskType.Black));

                // The ContinueWith closes the loading dialog even if the service call faults,
                // because the continuation runs on any outcome; it then passes the fault on to
                // the catch.
                await Task.Run(async () =>
                {
                    var items = await brokerPreEntryCheck.GetSearchItemsAsync(containerRecordParams);
                    containerRecord = items;
                }).ContinueWith(result =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        UserDialogs.Instance.HideLoading();
                    });
                    result.GetAwaiter().GetResult();
                });
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                ShowAlert("Something went wrong, please try again.", "Broker Pre Entry Check");
            }
            finally
            {
                IsBusy = false;
                // Runs after success and failure alike, so the result area reappears showing
                // either the new record or the empty one set above.
                isVisible = true;
            }
        }

        async Task ExecuteUpdateItemsCommand()
        {
            if (IsBusy)
                return;
            isVisible = false;
            IsBusy = true;

            try
            {
                var checkSecurityCode = await SecureStorage.GetAsync("SecurityCode");

                // A mismatch shows an alert and returns before any override is built or sent.
                if (checkSecurityCode != SecurityCode)
                {
                    ShowAlert("Invalid Security Code provided, please try again!", "Override Boom Gate");
                    isVisible = false;
                    IsBusy = false;
                    return;
                }

                BoomGateParam boomGateParam = new BoomGateParam();
                boomGateParam.BoothName = boothName;
                boomGateParam.ContainerNumber = containerNumber;
                boomGateParam.IPAddress = ipAddress;
                boomGateParam.Remarks = Remarks;
                // The override carries the user name stored in secure storage.
                boomGateParam.UserName = await SecureStorage.GetAsync("UserName");

                containerRecord = new ContainerRecord();

                Device.BeginInvokeOnMainThread(() => UserDialogs.Instance.ShowLoading($"Sending override for Container Number {containerNumber} in Booth {boothName} ..", MaskType.Black));

                // Dialog handling matches the search: the continuation hides the loading dialog
                // and rethrows any service fault into the catch below.
                await Task.Run(async () =>
                {
                    var items = await brokerPreEntryCheck.SendOverrideItemsAsync(boomGateParam);
                    // The service's reply replaces the record, so the screen shows what the
                    // override call returned.
                    containerRecord = items;
                }).ContinueWith(result =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        UserDialogs.Instance.HideLoading();
                    });
                    result.GetAwaiter().GetResult();
                });
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                ShowAlert("Something went wrong, please try again.", "Override Boom Gate");
            }
            finally
            {
                IsBusy = false;
                isVisible = true;
            }
        }

        async Task ExecuteLoadBoothCommand()
        {
            if (IsBusy)
                return;
            isVisible = false;
            IsBusy = true;

            try
            {
                containerRecords = new ObservableCollection<ContainerRecord>();

                Device.BeginInvokeOnMainThread(() => UserDialogs.Instance.ShowLoading("Loading Booth Name and IP ..", MaskType.Black));

                await Task.Run(async () =>
                {
                    var items = await brokerPreEntryCheck.LoadBoothItemsAsync();
                    // The returned items are wrapped in a new collection, so the whole list is
                    // replaced in one assignment. Null items make the constructor throw, which
                    // ends in the alert.
                    containerRecords = new ObservableCollection<ContainerRecord>(items);
                }).ContinueWith(result =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        UserDialogs.Instance.HideLoading();
                    });
                    result.GetAwaiter().GetResult();
                });

            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                ShowAlert("Something went wrong, please try again.", "Override Boom Gate");
            }
            finally
            {
                IsBusy = false;
                isVisible = true;
            }
        }
    }
}
