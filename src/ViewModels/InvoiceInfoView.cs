/*
 * Loads the billing header for one invoice whose InvoiceNumber object is stored in
 * Application.Current.Properties. The constructor reads that entry, picks the caption for the time
 * column from the number's first two characters, and starts the lookup. The lookup sends the
 * upper-cased invoice number as the registry number, together with the stored Location, and
 * assigns the returned header to invoiceHeader. With no stored entry nothing is loaded, and
 * invoiceHeader stays an empty InvoiceHeader.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using VelriVan.Services;
using Xamarin.Forms;
using Acr.UserDialogs;
using Xamarin.Essentials;
using VelriVan.Models;
using VelriVan.Services.Interface;

namespace VelriVan.ViewModels
{
    public class InvoiceInfoView : BaseView
    {
        public IInvoiceNumber<InvoiceNumber> invoiceNumberData => DependencyService.Get<IInvoiceNumber<InvoiceNumber>>() ?? new InvoiceNumberService();
        public InvoiceHeader invoiceHeader
        {
            get => _invoiceHeader;
            set => SetProperty(ref _invoiceHeader, value);
        }

        public string invoiceNumber
        {
            get => _invoiceNumber;
            set => SetProperty(ref _invoiceNumber, value);
        }

        public string header
        {
            get => _header;
            set => SetProperty(ref _header, value);
        }

        private InvoiceHeader _invoiceHeader = new InvoiceHeader();

        private string _invoiceNumber;
        private string _header;

        public InvoiceInfoView()
        { 
            invoiceHeader = new InvoiceHeader();

            // The entry is only read here, not removed, so it stays in Properties after this page
            // is built.
            if (Application.Current.Properties.ContainsKey("InvoiceNumber") == true)
            {
                invoiceNumber = (Application.Current.Properties["InvoiceNumber"] as InvoiceNumber).invoiceNumber;

                // Substring(0,2) needs at least two characters; a shorter number throws from the
                // constructor itself, outside any catch. Example: "RF1001" gives "Total Hours" and
                // "ST1001" gives "Number of Days".
                switch (invoiceNumber.Substring(0,2))
                {
                    case "RF":
                        header = "Total Hours";
                    break;
                    default:
                        header = "Number of Days";
                    break;
                }

                // Not awaited, because constructors cannot be async; the header arrives later
                // through invoiceHeader change notification, and the method shows errors as an
                // alert.
                ExecuteSearchItemsCommand();
            }
        }

        async Task ExecuteSearchItemsCommand()
        {
            if (IsBusy) return;

            IsBusy = true;

            try
            {
                BillingParameters billingParameters = new BillingParameters();

                billingParameters.RegistryNumber = invoiceNumber.ToUpper();
                // Only the registry number and Location carry values in this request.
                billingParameters.BillOfLading = "";
                billingParameters.VoyageYear = "";
                billingParameters.Location = Convert.ToInt32(await SecureStorage.GetAsync("Location"));

                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => UserDialogs.Instance.ShowLoading("Loading details for " + invoiceNumber + " ..", MaskType.Black));

                await Task.Run(async () =>
                {
                    var items = await invoiceNumberData.GetDetailsItemsAsync(billingParameters);

                    // The returned header replaces the whole object, so the bound view updates
                    // through the property and not field by field.
                    invoiceHeader = items;

                }).ContinueWith((result) =>
                {
                    Device.BeginInvokeOnMainThread(() => { UserDialogs.Instance.HideLoading(); });
                    result.GetAwaiter().GetResult();
                });
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                ShowAlert("Something went wrong, please try again.", "Invoice Details");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
