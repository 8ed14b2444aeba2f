/*
 * A view model for a request-for-services form that collects a container, a customer and service
 * details, then sends them to IRFSService. A container search either fills rfsHeader from the
 * lookup result or adds the returned size to the remarks of a header that already has a registry
 * number. Picking a customer needs such a header, opens RFSCustomerList as a modal page and passes
 * the customer name both ways through the "CustomerName" application property. Saving checks the
 * registry number, customer code and detail rows first, and clears the form only when the reply
 * marks the request as saved. Every command is skipped while IsBusy is set, so only one of them
 * runs at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using Acr.UserDialogs;

using VelriVan.Services;
using VelriVan.Services.Interface;
using VelriVan.Views;
using VelriVan.Models;

namespace VelriVan.ViewModels
{
    public class RFSView : BaseView
    {
        /// <summary>
        /// Resolved on every access: the DependencyService registration is used when there is one,
        /// and otherwise each read builds a new RFSService.
        /// </summary>
        public IRFSService<RFSHeader> rfsService => DependencyService.Get<IRFSService<RFSHeader>>() ?? new RFSService();

        /// <summary>
        /// Holds the request being built; the search merges into it, the customer callback sets its
        /// customerCode, and a successful save replaces it with an empty header.
        /// </summary>
        private RFSHeader _rfsHeader = new RFSHeader();

        public RFSHeader rfsHeader
        {
            get { return _rfsHeader; }
            set { SetProperty(ref _rfsHeader, value); }
        }

        public Xamarin.Forms.Command SearchItemsCommand { get; set; }
        public Xamarin.Forms.Command SearchCustomerCommand { get; set; }
        public Xamarin.Forms.Command UpdateItemsCommand { get; set; }

        private string _containerNumber;

        public string containerNumber
        {
            get { return _containerNumber; }
            set { SetProperty(ref _containerNumber, value); }
        }

        private string _customerCode;

        public string customerCode
        {
            get { return _customerCode; }
            set { SetProperty(ref _customerCode, value); }
        }

        private string _customerName;

        public string customerName
        {
            get { return _customerName; }
            set { SetProperty(ref _customerName, value); }
        }

        private string _moduleName;

        public string moduleName
        {
            get { return _moduleName; }
            set { SetProperty(ref _moduleName, value); }
        }

        private double _iProgressBar = 0;

        public double iProgressBar
        {
            get { return _iProgressBar; }
            set { SetProperty(ref _iProgressBar, value); }
        }


        /// <summary>
        /// Supplied from outside this class; ExecuteLoadCustomerCommand pushes the customer list
        /// through it, so if it is null that command ends in the catch and only logs.
        /// </summary>
        private Xamarin.Forms.INavigation _iNavigation;

        public Xamarin.Forms.INavigation iNavigation
        {
            get { return _iNavigation; }
            set { SetProperty(ref _iNavigation, value); }
        }

        /// <summary>
        /// Only search, save and customer selection are bound to commands here;
        /// ExecuteCustomerItemsCommand and ExecuteServiceItemsCommand are public methods that this
        /// class never calls.
        /// </summary>
        public RFSView()
        {
            rfsHeader = new RFSHeader();
            SearchItemsCommand = new Xamarin.Forms.Command(async () => await ExecuteSearchItemsCommand());
            UpdateItemsCommand = new Xamarin.Forms.Command(async () => await ExecuteUpdateItemsCommand());
            SearchCustomerCommand = new Xamarin.Forms.Command(async () => await ExecuteLoadCustomerCommand());
        }

        /// <summary>
        /// Looks up the entered container and merges the result into rfsHeader, showing a loading
        /// dialog during the call and an alert on any failure.
        /// </summary>
        async Task ExecuteSearchItemsCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            try
            {
                ContainerRecordParams containerRecordParams = new ContainerRecordParams();
                containerRecordParams.CN = containerNumber.ToUpper();
                containerRecordParams.HIS = "0";
                containerRecordParams.POINTER = "L";
                // Convert.ToInt32 turns a missing (null) stored location into 0, while a stored
                // value that is not numeric throws and ends in the alert.
                containerRecordParams.Location = Convert.ToInt32(await SecureStorage.GetAsync("Location"));

                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.ShowLoading("Searching for Container Number " + containerNumber + " ..", MaskType.Black);
                });

                // The continuation hides the loading dialog and passes a failed lookup on to the
                // catch block.
                await Task.Run(async () =>
                {
                    // The merge depends on the current header: with no registry number the result
                    // replaces the header, and with one only the size is added to remarks. For
                    // example, remarks "20GP" and size "40HC" give "20GP 40HC", and a second
                    // "40HC" leaves the remarks unchanged.
                    var items = await rfsService.GetSearchItemsAsync(containerRecordParams);
                    if (rfsHeader != null)
                    {
                        if (rfsHeader.registryNumber != null)
                        {
                            // A blank remarks value takes the size as it is, so no leading space
                            // is added; a null remarks would throw here, and the search would end
                            // in the alert.
                            if (rfsHeader.remarks.Trim() == "")
                            {
                                rfsHeader.remarks = items.Size;
                            }
                            else
                            {
                                if (!rfsHeader.remarks.Contains(items.Size))
                                    rfsHeader.remarks = rfsHeader.remarks + " " + items.Size;
                            }
                        }
                        else
                        {
                            // The result object becomes the header, so its own fields, including
                            // registryNumber, are what later commands check.
                            rfsHeader = items;
                            rfsHeader.remarks = items.Size;
                        }
                    }
                    else
                    {
                        rfsHeader = items;
                        rfsHeader.remarks = items.Size;
                    }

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
                ShowAlert("Something went wrong, please try again.", "Request For Services");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Loads customers filtered by the current customerName and stores them as an
        /// ObservableCollection under the "CustomerList" application property. Failures are logged
        /// without an alert, and the progress value is set to 50 even when the call fails.
        /// </summary>
        public async Task ExecuteCustomerItemsCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                ContainerRecordParams containerRecordParams = new ContainerRecordParams();
                containerRecordParams.CN = customerName;
                // Blank HIS and POINTER values here, unlike the container search, which sends "0"
                // and "L".
                containerRecordParams.HIS = "";
                containerRecordParams.POINTER = "";
                containerRecordParams.Location = Convert.ToInt32(await SecureStorage.GetAsync("Location"));

                moduleName = "Customer List";
                var items = await rfsService.LoadCustomerItemsAsync(containerRecordParams);
                Xamarin.Forms.Application.Current.Properties["CustomerList"] = new System.Collections.ObjectModel.ObservableCollection<CustomerData>(items);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
            finally
            {
                iProgressBar = 50;
                IsBusy = false;
            }
        }


        /// <summary>
        /// Opens the customer picker only after a container has given the header a registry number
        /// that is not blank; each of the three checks shows the same alert and returns, and
        /// finally still clears IsBusy.
        /// </summary>
        public async Task ExecuteLoadCustomerCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                if (rfsHeader == null)
                {
                    ShowAlert("Please input Container Number first!", "Add Service Request");
                    return;
                }

                if (rfsHeader.registryNumber == null)
                {
                    ShowAlert("Please input Container Number first!", "Add Service Request");
                    return;
                }

                if (rfsHeader.registryNumber.Trim() == "")
                {
                    ShowAlert("Please input Container Number first!", "Add Service Request");
                    return;
                }

                // Seeds the shared "CustomerName" entry with the current name; the callback reads
                // the same key back, so whatever is stored there when the callback fires becomes
                // customerName.
                Xamarin.Forms.Application.Current.Properties["CustomerName"] = customerName;

                var customerList = new Views.Operations.RFSCustomerList();
                // A callback argument that is not null becomes the customer code on both this view
                // model and the header; the save checks that header field.
                customerList.CallbackEvent += (sender, e) =>
                {
                    if (e != null)
                    {
                        customerCode = e.ToString();
                        rfsHeader.customerCode = customerCode;
                        customerName = Xamarin.Forms.Application.Current.Properties["CustomerName"] as string;
                    }
                };
                // PushModalAsync finishes once the page is shown, so IsBusy is cleared before the
                // user picks a customer, and the callback runs later.
                await iNavigation.PushModalAsync(customerList);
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
        /// Loads the service list with empty filters into the "ServiceList" application property,
        /// moving the progress value through 10, 25 and 90 as it goes. Finally sets it to 100
        /// whether or not the load worked, and errors are only logged.
        /// </summary>
        public async Task ExecuteServiceItemsCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                iProgressBar = 10;

                ContainerRecordParams containerRecordParams = new ContainerRecordParams();
                containerRecordParams.CN = "";
                containerRecordParams.HIS = "";
                containerRecordParams.POINTER = "";
                containerRecordParams.Location = Convert.ToInt32(await SecureStorage.GetAsync("Location"));

                moduleName = "Service List";

                iProgressBar = 25;

                var items = await rfsService.LoadServiceItemsAsync(containerRecordParams);

                iProgressBar = 90;

                Xamarin.Forms.Application.Current.Properties["ServiceList"] = new System.Collections.ObjectModel.ObservableCollection<ServiceData>(items);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
            finally
            {
                iProgressBar = 100;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Validates the header, sends it through UpdateItemsAsync and shows the server's message.
        /// Each early return clears IsBusy itself, and the finally block clears it again.
        /// </summary>
        async Task ExecuteUpdateItemsCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                if (rfsHeader == null)
                {
                    ShowAlert("Please complete required information!", "Save Request For Services");
                    IsBusy = false;
                    return;
                }

                if (rfsHeader.registryNumber == null)
                {
                    ShowAlert("Please complete required information!", "Save Request For Services");
                    IsBusy = false;
                    return;
                }

                if (rfsHeader.registryNumber.Trim() == "")
                {
                    ShowAlert("Please complete required information!", "Save Request For Services");
                    IsBusy = false;
                    return;
                }

                // The customer code is set only by the picker callback, so a request cannot be
                // saved until a customer is chosen.
                if (rfsHeader.customerCode == null)
                {
                    ShowAlert("Please complete required information!", "Save Request For Services");
                    IsBusy = false;
                    return;
                }

                if (rfsHeader.customerCode.Trim() == "")
                {
                    ShowAlert("Please complete required information!", "Save Request For Services");
                    IsBusy = false;
                    return;
                }

                if (rfsHeader.rfsDetails == null)
                {
                    ShowAlert("No service details found!", "Save Request For Services");
                    IsBusy = false;
                    return;
                }

                if (rfsHeader.rfsDetails.Count == 0)
                {
                    ShowAlert("No service details found!", "Save Request For Services");
                    IsBusy = false;
                    return;
                }

                // Set only from the reply text, and read after the task has been awaited, so the
                // reset below sees the outcome of the save.
                bool isSaved = false;
                ContainerRecord containerRecord = new ContainerRecord();
                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.ShowLoading("Saving Request For Services ..", MaskType.Black);
                });

                await Task.Run(async () =>
                {
                    var items = await rfsService.UpdateItemsAsync(rfsHeader);
                    containerRecord = items;
                    // Only a reply starting with "RFS with number" counts as saved; any other text
                    // is still shown but keeps the form, and a null DataValue throws into the
                    // catch.
                    if (containerRecord.DataValue.StartsWith("RFS with number"))
                    {
                        isSaved = true;
                    };
                }).ContinueWith(result =>
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        UserDialogs.Instance.HideLoading();
                    });
                    result.GetAwaiter().GetResult();
                });

                // Runs after the save task ends, so the server message is shown; a failed save goes
                // to the catch instead.
                ShowAlert(containerRecord.DataValue, "Save Request For Services");

                // After a save the form gets a new empty header and the typed container, customer
                // name, module label and progress are cleared, ready for the next request.
                if (isSaved)
                {
                    rfsHeader = new RFSHeader();
                    moduleName = "";
                    containerNumber = "";
                    customerName = "";
                    iProgressBar = 0;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                ShowAlert("Something went wrong, please try again.", "Save Request For Services");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }

}
