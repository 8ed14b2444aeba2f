/*
 * A view model for building a request-for-services list. It seeds its service catalog, current
 * request lines and search text from Application.Current.Properties, then exposes four commands
 * for the page to bind to. Searching services filters the cached catalog in memory, while
 * searching customers calls the RFS service with the search text and the stored location. Adding a
 * line checks the entered service code and quantity before appending a numbered RFSDetails, and
 * clearing replaces the list after the user confirms. Each command returns at once while IsBusy is
 * set, so a second tap during a running command is ignored.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using VelriVan.Models;
using VelriVan.Services;
using VelriVan.Services.Interface;
using Xamarin.Forms;
using Acr.UserDialogs;
using Xamarin.Essentials;

namespace VelriVan.ViewModels
{
    public class RFSList : BaseView
    {
        /// <summary>
        /// The getter is evaluated on every access, so each use asks DependencyService again and
        /// falls back to a new RFSService when that returns null.
        /// </summary>
        public IRFSService<RFSHeader> rfsService => DependencyService.Get<IRFSService<RFSHeader>>() ?? new RFSService();

        ObservableCollection<ServiceData> _serviceDatas = new ObservableCollection<ServiceData>();
        public ObservableCollection<ServiceData> serviceDatas
        {
            get => _serviceDatas;
            set => SetProperty(ref _serviceDatas, value);
        }

        ObservableCollection<CustomerData> _customerDatas = new ObservableCollection<CustomerData>();
        public ObservableCollection<CustomerData> customerDatas
        {
            get => _customerDatas;
            set => SetProperty(ref _customerDatas, value);
        }

        ObservableCollection<RFSDetails> _rfsDetails = new ObservableCollection<RFSDetails>();
        public ObservableCollection<RFSDetails> rfsDetails
        {
            get => _rfsDetails;
            set => SetProperty(ref _rfsDetails, value);
        }

        public Command SearchItemsCommand { get; set; }
        public Command SearchCustomerCommand { get; set; }
        public Command ClearItemsCommand { get; set; }
        public Command AddItemsCommand { get; set; }
        string _tariffRates;
        public string tariffRates
        {
            get => _tariffRates;
            set => SetProperty(ref _tariffRates, value);
        }

        string _Qty;
        public string Qty
        {
            get => _Qty;
            set => SetProperty(ref _Qty, value);
        }

        string _serviceCode;
        public string serviceCode
        {
            get => _serviceCode;
            set => SetProperty(ref _serviceCode, value);
        }

        string _serviceDescription;
        public string serviceDescription
        {
            get => _serviceDescription;
            set => SetProperty(ref _serviceDescription, value);
        }

        string _customerCode;
        public string customerCode
        {
            get => _customerCode;
            set => SetProperty(ref _customerCode, value);
        }

        string _customerName;
        public string customerName
        {
            get => _customerName;
            set => SetProperty(ref _customerName, value);
        }

        string _stringToSearch;
        public string stringToSearch
        {
            get => _stringToSearch;
            set => SetProperty(ref _stringToSearch, value);
        }

        public RFSList()
        {
            // Missing keys leave the empty collections created at the fields. If a key holds a
            // value of another type, the as cast yields null, and the add command later replaces a
            // null rfsDetails with an empty list.
            if (Application.Current.Properties.ContainsKey("ServiceList"))
            {
                serviceDatas = Application.Current.Properties["ServiceList"] as ObservableCollection<ServiceData>;
            }

            if (Application.Current.Properties.ContainsKey("ServiceReference"))
            {
                rfsDetails = Application.Current.Properties["ServiceReference"] as ObservableCollection<RFSDetails>;
            }

            if (Application.Current.Properties.ContainsKey("CustomerName"))
            {
                stringToSearch = Application.Current.Properties["CustomerName"] as string;
            }

            // Each command wraps its async method in an async lambda. Every method catches its own
            // exceptions, so none escapes the command.
            SearchItemsCommand = new Command(async () => await ExecuteSearchItemsCommand());
            SearchCustomerCommand = new Command(async () => await ExecuteSearchCustomerCommand());
            ClearItemsCommand = new Command(async () => await ExecuteClearItemsCommand());
            AddItemsCommand = new Command(async () => await ExecuteAddItemsCommand());
        }


        /// <summary>
        /// With blank search text the full cached catalog is restored. Otherwise the text is
        /// upper-cased and matched with a case-sensitive Contains against serviceDescription, so
        /// "pump" becomes "PUMP" and matches "WATER PUMP" but not "Water pump". An item with a null
        /// description throws here; the exception is logged and serviceDatas keeps its previous
        /// value.
        /// </summary>
        async Task ExecuteSearchItemsCommand()
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                if (Application.Current.Properties.ContainsKey("ServiceList"))
                {
                    if (string.IsNullOrWhiteSpace(stringToSearch))
                    {
                        serviceDatas = Application.Current.Properties["ServiceList"] as ObservableCollection<ServiceData>;
                    }
                    else
                    {
                        var datas = Application.Current.Properties["ServiceList"] as IEnumerable<ServiceData>;
                        datas = datas.Where(x => x.serviceDescription.Contains(stringToSearch.ToUpper()));
                        if (datas == null)
                        {
                            serviceDatas = new ObservableCollection<ServiceData>();
                        }
                        else
                        {
                            serviceDatas = new ObservableCollection<ServiceData>();
                            serviceDatas = new ObservableCollection<ServiceData>(datas);
                        }

                    }
                }
                else
                {
                    // With no cached catalog, the search shows an empty list.
                    serviceDatas = new ObservableCollection<ServiceData>();
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Sends the search text as CN, with empty HIS and POINTER, to the RFS service and replaces
        /// customerDatas with the matches.
        /// </summary>
        async Task ExecuteSearchCustomerCommand()
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                var containerRecordParams = new ContainerRecordParams();
                containerRecordParams.CN = stringToSearch;
                containerRecordParams.HIS = "";
                containerRecordParams.POINTER = "";
                // Convert.ToInt32 turns a missing (null) Location into 0. A non-numeric stored
                // value throws FormatException, which reaches the catch and shows the alert.
                containerRecordParams.Location = Convert.ToInt32(await SecureStorage.GetAsync("Location"));
                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.ShowLoading("Looking match(es) for " + stringToSearch + " ..", MaskType.Black);
                });
                // The load runs off the UI thread. The continuation hides the loading dialog
                // whether the load succeeded or failed. GetResult then rethrows any failure, so
                // the awaited continuation faults and the outer catch shows the alert.
                await Task.Run(async () =>
                {
                    var items = await rfsService.LoadCustomerItemsAsync(containerRecordParams);
                    customerDatas = new ObservableCollection<CustomerData>(items);
                }).ContinueWith((result) =>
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
                ShowAlert("Something went wrong, please try again.", "Request For Services");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Nothing changes unless the user confirms. Replacing the collection drops every line, so
        /// the next add numbers from 1 again.
        /// </summary>
        async Task ExecuteClearItemsCommand()
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                var confirm = await ConfirmMessage("Are you sure you want to clear the list?", "Request For Services");
                if (confirm)
                {
                    rfsDetails = new ObservableCollection<RFSDetails>();
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Checks run in this order: null or blank service code, duplicate code, non-integer
        /// quantity, then non-positive quantity. Each early exit shows an alert and also resets
        /// IsBusy, which the finally block repeats. For example, "2.5" fails the parse, while "0"
        /// and "-3" parse but fail the positive check.
        /// </summary>
        async Task ExecuteAddItemsCommand()
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                if (rfsDetails == null) rfsDetails = new ObservableCollection<RFSDetails>();
                if (serviceCode != null)
                {
                    if (serviceCode.Trim() == "")
                    {
                        ShowAlert("Invalid service request, should not be blank!", "Add Service Request");
                        IsBusy = false;
                        return;
                    }
                }
                else
                {
                    ShowAlert("Invalid service request, should not be blank!", "Add Service Request");
                    IsBusy = false;
                    return;
                }

                // Duplicates are found by exact string equality, so "A1" and "a1" count as
                // different services.
                if (rfsDetails.FirstOrDefault(x => x.serviceCode == serviceCode) != null)
                {
                    ShowAlert("Service request already in list!", "Add Service Request");
                    IsBusy = false;
                    return;
                }
                if (!(Int32.TryParse(Qty, out int quantity)))
                {
                    ShowAlert("Quantity not a valid value!", "Add Service Request");
                    IsBusy = false;
                    return;
                }

                if (!(quantity > 0))
                {
                    ShowAlert("Quantity not a valid value!", "Add Service Request");
                    IsBusy = false;
                    return;
                }

                // The user name is read before the background work starts, because the work below
                // stores it as createBy.
                var userName = await SecureStorage.GetAsync("UserName");
                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.ShowLoading("Adding service to list ..", MaskType.Black);
                });
                await Task.Run(() =>
                {
                    var rfsDetail = new RFSDetails();
                    rfsDetail.createBy = userName;
                    // The line number is the current count plus one. With three lines already
                    // present, the new line gets "4". The quantity is stored as the raw Qty text
                    // rather than the parsed number, so "007" is stored as "007".
                    rfsDetail.lineNumber = (rfsDetails.Count() + 1).ToString();
                    rfsDetail.quantityVolume = Qty;
                    rfsDetail.rfsNumber = "";
                    rfsDetail.serviceCode = serviceCode;
                    rfsDetail.serviceDescription = serviceDescription;
                    // The insert into the bound collection is posted to the main thread, not done
                    // directly on the background thread.
                    Device.BeginInvokeOnMainThread(() => rfsDetails.Add(rfsDetail));
                }).ContinueWith((result) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        UserDialogs.Instance.HideLoading();
                    });
                    result.GetAwaiter().GetResult();
                });
                // This line is reached only when the continuation completes without rethrowing. A
                // failure inside Task.Run goes to the catch and shows the error alert instead.
                ShowAlert("Service added in the list!", "Add Service Request");

            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                ShowAlert("Something went wrong, please try again.", "Add Service Request");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
