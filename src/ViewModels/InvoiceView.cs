/*
 * Backs a billing inquiry screen that searches invoices by registry number, bill of lading and
 * voyage year. SearchItemsCommand builds the parameters from the bound fields and the stored
 * Location, then clears the list. It fetches matches on a worker thread and replaces
 * invoiceNumbers with them. Any failure, including one rethrown from the worker, ends in a generic
 * alert.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using VelriVan.Services;
using Xamarin.Forms;
using Acr.UserDialogs;
using Xamarin.Essentials;
using VelriVan.Models;
using VelriVan.Services.Interface;

namespace VelriVan.ViewModels
{
    public class InvoiceView : BaseView
    {
        public IInvoiceNumber<InvoiceNumber> invoiceNumberData => DependencyService.Get<IInvoiceNumber<InvoiceNumber>>() ?? new InvoiceNumberService();

        public ObservableCollection<InvoiceNumber> invoiceNumbers
        {
            get => _invoiceNumbers;
            set => SetProperty(ref _invoiceNumbers, value);
        }

        private ObservableCollection<InvoiceNumber> _invoiceNumbers = new ObservableCollection<InvoiceNumber>();
        public Command SearchItemsCommand { get; set; }

        private string _registryNumber;
        private string _blNumber;
        /// <summary>
        /// The voyage year starts as the current year in four digits. It is sent without trimming
        /// or parsing, so whatever text the user types is passed on as it is.
        /// </summary>
        private string _voyageYear = DateTime.Now.Year.ToString();

        public string registryNumber
        {
            get => _registryNumber;
            set => SetProperty(ref _registryNumber, value);
        }

        public string blNumber
        {
            get => _blNumber;
            set => SetProperty(ref _blNumber, value);
        }

        public string voyageYear
        {
            get => _voyageYear;
            set => SetProperty(ref _voyageYear, value);
        }

        public InvoiceView()
        {
            invoiceNumbers = new ObservableCollection<InvoiceNumber>();
            SearchItemsCommand = new Command(async () => await ExecuteSearchItemsCommand());
        }

        async Task ExecuteSearchItemsCommand()
        {
            // A search already running makes any further tap return at once.
            if (IsBusy) return;

            IsBusy = true;

            try
            {
                BillingParameters billingParameters = new BillingParameters();

                // Both text fields are upper-cased; a field left empty is sent as null.
                billingParameters.RegistryNumber = registryNumber?.ToUpper();
                billingParameters.BillOfLading = blNumber?.ToUpper();
                billingParameters.VoyageYear = voyageYear;
                // A missing stored Location reads as null, and Convert.ToInt32 turns that into 0.
                billingParameters.Location = Convert.ToInt32(await SecureStorage.GetAsync("Location"));

                invoiceNumbers.Clear();

                // The message shows blNumber as typed, not upper-cased. When it is null, the
                // concatenation leaves that part of the message empty.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => UserDialogs.Instance.ShowLoading("Searching for Bill of Lading " + blNumber + " ..", MaskType.Black));

                await Task.Run(async () =>
                {
                    var items = await invoiceNumberData.GetSearchItemsAsync(billingParameters);
                    invoiceNumbers = new ObservableCollection<InvoiceNumber>(items);
                }).ContinueWith((result) =>
                {
                    Device.BeginInvokeOnMainThread(() => { UserDialogs.Instance.HideLoading(); });
                    // Rethrows a search failure after the hide is queued, so the catch below sees
                    // it.
                    result.GetAwaiter().GetResult();
                });
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                ShowAlert("Something went wrong, please try again.", "Billing Inquiry");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
