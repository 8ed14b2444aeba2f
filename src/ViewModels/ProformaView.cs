/*
 * Collects a registry number, bill of lading, voyage year, VAT choice and validity date from the
 * form. SearchItemsCommand turns these into BillingParameters, adding the location read from
 * secure storage. The service call chosen by transType runs on a background task under a loading
 * dialog, and ShowFigures turns the returned proforma into eight label/value rows or an error
 * message. IsBusy stops a second search from starting while one runs, and ClearItemsCommand
 * empties the form.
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
using VelriVan.Models.Proforma;
using VelriVan.Services.Interface;

namespace VelriVan.ViewModels
{
    /// <summary>
    /// Creates an import proforma of the kind in transType: 1 arrastre, 2 storage, 3 reefer. Its
    /// figures are shown as label/value rows.
    /// </summary>
    public class ProformaView : BaseView
    {
        /// <summary>
        /// Resolved again on every read: the IInvoiceNumber that DependencyService has registered,
        /// or else a new InvoiceNumberService.
        /// </summary>
        public IInvoiceNumber<InvoiceNumber> invoiceNumberData => DependencyService.Get<IInvoiceNumber<InvoiceNumber>>() ?? new InvoiceNumberService();

        public ObservableCollection<ContainerRecord> containerRecords
        {
            get => _containerRecords;
            set => SetProperty(ref _containerRecords, value);
        }

        /// <summary>
        /// Starts empty and is replaced rather than cleared on each search and clear, so the
        /// binding sees one property change.
        /// </summary>
        private ObservableCollection<ContainerRecord> _containerRecords = new ObservableCollection<ContainerRecord>();
        public Command SearchItemsCommand { get; set; }
        public Command ClearItemsCommand { get; set; }

        /// <summary>
        /// Not set in this class; it must be 1, 2 or 3 before a search, or no service is called and
        /// the list stays empty.
        /// </summary>
        public int transType { get; set; }
        /// <summary>
        /// Holds the last proforma of each kind; the matching search overwrites it, and a clear
        /// keeps it.
        /// </summary>
        public Arrastre arrastre { get; set; }
        public Storage storage { get; set; }
        public Reefer reefer { get; set; }

        private string _registryNumber;
        private string _blNumber;
        private string _voyageYear = DateTime.Now.Year.ToString();
        private bool _withVAT = false;
        private DateTime _validityDate = DateTime.Now;
        private bool _isShown = false;
        private string _errorMessage = "";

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

        public bool withVAT
        {
            get => _withVAT;
            set => SetProperty(ref _withVAT, value);
        }

        public DateTime validityDate
        {
            get => _validityDate;
            set => SetProperty(ref _validityDate, value);
        }

        public bool isShown
        {
            get => _isShown;
            set => SetProperty(ref _isShown, value);
        }

        public string errorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        public ProformaView()
        {
            SearchItemsCommand = new Command(async () => await ExecuteSearchItemsCommand());
            ClearItemsCommand = new Command(ExecuteClearItemsCommand);
        }

        async Task ExecuteSearchItemsCommand()
        {
            // A tap during a running search is dropped, not queued.
            if (IsBusy) return;

            IsBusy = true;

            try
            {
                BillingParameters billingParameters = new BillingParameters();

                // Registry and bill of lading are sent upper-cased; a null entry stays null
                // instead of throwing.
                billingParameters.RegistryNumber = registryNumber?.ToUpper();
                billingParameters.BillOfLading = blNumber?.ToUpper();
                billingParameters.VoyageYear = voyageYear;
                // The location is stored as text; Convert.ToInt32 gives 0 when none is stored, and
                // a non-numeric value throws into the catch below.
                billingParameters.Location = Convert.ToInt32(await SecureStorage.GetAsync("Location"));
                billingParameters.WithVAT = withVAT;
                // The time of day is dropped; only the date goes to the server, in year-month-day
                // form.
                billingParameters.ValidityDate = validityDate.ToString("yyyy-MM-dd");

                // Old rows, the message and visibility are reset before the call, so a failed
                // search shows nothing stale.
                containerRecords = new ObservableCollection<ContainerRecord>();
                isShown = false;
                errorMessage = "";

                // Marshalled to the main thread because the dialog is UI; the continuation below
                // closes it the same way.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => UserDialogs.Instance.ShowLoading("Creating proforma for Bill of Lading " + blNumber + " ..", MaskType.Black));

                await Task.Run(async () =>
                {
                    switch (transType)
                    {
                        case 1:
                            arrastre = await invoiceNumberData.GetArrastreItemsAsync(billingParameters);
                            // Arrastre and reefer show the BOC status in the fifth row, while
                            // storage shows its effective date under the label Validity Date.
                            ShowFigures(arrastre.ErrMessage, arrastre.registryNumber, arrastre.blNumber, arrastre.cargoType, arrastre.storageBegin,
                                "BOC Status", arrastre.BOCStatus, arrastre.grossAmount, arrastre.vatAmount, arrastre.invAmount);
                            break;
                        case 2:
                            storage = await invoiceNumberData.GetStorageItemsAsync(billingParameters);
                            ShowFigures(storage.ErrMessage, storage.registryNumber, storage.blNumber, storage.cargoType, storage.storageBegin,
                                "Validity Date", storage.effectiveDate, storage.grossAmount, storage.vatAmount, storage.invAmount);
                            break;
                        case 3:
                            reefer = await invoiceNumberData.GetReeferItemsAsync(billingParameters);
                            ShowFigures(reefer.ErrMessage, reefer.registryNumber, reefer.blNumber, reefer.cargoType, reefer.storageBegin,
                                "BOC Status", reefer.BOCStatus, reefer.grossAmount, reefer.vatAmount, reefer.invAmount);
                            break;
                    }
                }).ContinueWith((result) =>
                {
                    // Queued first, so the loading dialog closes whether the task succeeded or
                    // failed.
                    Device.BeginInvokeOnMainThread(() => { UserDialogs.Instance.HideLoading(); });
                    // Rethrows any exception from the service call or ShowFigures after the dialog
                    // close is queued, so the awaiting code reaches the catch and shows the alert.
                    result.GetAwaiter().GetResult();
                });
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                // Every failure, whether from storage, conversion, the service or ShowFigures,
                // gets this one generic alert; the details go only to debug output.
                ShowAlert("Something went wrong, please try again.", "Import Proforma");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// A message from the server is shown in the empty list instead of the figures.
        /// </summary>
        void ShowFigures(string message, string registry, string billOfLading, string cargoType, string storageBegin,
            string dateOrStatusLabel, string dateOrStatus, string grossAmount, string vatAmount, string invAmount)
        {
            // Any non-empty server message wins: the rows stay empty and isShown stays false, as
            // they were reset before the call.
            if (!string.IsNullOrEmpty(message))
            {
                errorMessage = message;
                return;
            }

            // Eight rows in a fixed order; only the fifth row's label changes with the proforma
            // kind.
            containerRecords = new ObservableCollection<ContainerRecord>
            {
                new ContainerRecord { ColumnValue = "Registry Number", DataValue = registry },
                new ContainerRecord { ColumnValue = "Bill of Lading", DataValue = billOfLading },
                new ContainerRecord { ColumnValue = "Cargo Type", DataValue = cargoType },
                new ContainerRecord { ColumnValue = "Storage Begin", DataValue = storageBegin },
                new ContainerRecord { ColumnValue = dateOrStatusLabel, DataValue = dateOrStatus },
                new ContainerRecord { ColumnValue = "Gross Amount", DataValue = grossAmount },
                new ContainerRecord { ColumnValue = "VAT Amount", DataValue = vatAmount },
                new ContainerRecord { ColumnValue = "Invoice Amount", DataValue = invAmount }
            };
            isShown = true;
        }

        /// <summary>
        /// Empties the entries and results and restores the year, VAT and date defaults; transType
        /// and the last fetched proformas are kept.
        /// </summary>
        void ExecuteClearItemsCommand()
        {
            registryNumber = "";
            blNumber = "";
            voyageYear = DateTime.Now.Year.ToString();
            withVAT = false;
            validityDate = DateTime.Now;
            containerRecords = new ObservableCollection<ContainerRecord>();
            errorMessage = "";
            isShown = false;
        }
    }
}
