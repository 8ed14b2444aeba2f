/*
 * Runs a BOC OLRS status search. The bound registry number, bill of lading and voyage year are
 * packed with the stored location into a BillingParameters object and passed to the OLRS service,
 * and its results replace containerOLRSs. SearchItemsCommand drives ExecuteSearchItemsCommand,
 * which uses the inherited IsBusy flag to ignore taps while a search runs, shows a loading dialog
 * during the call and turns any failure into a generic alert.
 */
using VelriVan.Models;
using VelriVan.Services;
using VelriVan.Services.Interface;
using Acr.UserDialogs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelriVan.ViewModels
{
    public class OLRSView : BaseView
    {
        /// <summary>
        /// Resolved on each access, falling back to a new ContainerOLRSService when
        /// DependencyService has no registration.
        /// </summary>
        public IContainerOLRS<ContainerOLRS> containerOLRS => DependencyService.Get<IContainerOLRS<ContainerOLRS>>() ?? new ContainerOLRSService();
        private ObservableCollection<ContainerOLRS> _containerOLRSs = new ObservableCollection<ContainerOLRS>();
        public ObservableCollection<ContainerOLRS> containerOLRSs { get { return _containerOLRSs; } set { SetProperty(ref _containerOLRSs, value); } }
        public Command SearchItemsCommand { get; set; }
        private string _registryNumber;
        public string registryNumber { get { return _registryNumber; } set { SetProperty(ref _registryNumber, value); } }
        private string _blNumber;
        public string blNumber { get { return _blNumber; } set { SetProperty(ref _blNumber, value); } }
        /// <summary>
        /// Defaults to the current year as text, so a search with no edits uses this year.
        /// </summary>
        private string _voyageYear = DateTime.Now.Year.ToString();
        public string voyageYear { get { return _voyageYear; } set { SetProperty(ref _voyageYear, value); } }
        public OLRSView()
        {
            containerOLRSs = new ObservableCollection<ContainerOLRS>();
            SearchItemsCommand = new Command(async () => await ExecuteSearchItemsCommand());
        }

        private async Task ExecuteSearchItemsCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                BillingParameters billingParameters = new BillingParameters();
                // Upper-cased before sending; the null-conditional leaves an unset field as null
                // instead of throwing.
                billingParameters.RegistryNumber = registryNumber?.ToUpper();
                billingParameters.BillOfLading = blNumber?.ToUpper();
                billingParameters.VoyageYear = voyageYear;
                // A missing "Location" entry converts to 0, while a non-numeric one throws and
                // lands in the catch.
                billingParameters.Location = Convert.ToInt32(await SecureStorage.GetAsync("Location"));
                containerOLRSs.Clear();
                Device.BeginInvokeOnMainThread(() => UserDialogs.Instance.ShowLoading($"Searching for Bill of Lading {blNumber} .."));
                await Task.Run(async () =>
                {
                    IEnumerable<ContainerOLRS> items = await containerOLRS.GetSearchItemsAsync(billingParameters);
                    containerOLRSs = new ObservableCollection<ContainerOLRS>(items);
                })
                .ContinueWith(result =>
                {
                    Device.BeginInvokeOnMainThread(() => UserDialogs.Instance.HideLoading());
                    // Rethrows any fault from the search task after the dialog is hidden, so the
                    // await above throws into the catch and the loading dialog closes on success
                    // and failure alike.
                    result.GetAwaiter().GetResult();
                });
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                ShowAlert("Something went wrong, please try again.", "BOC OLRS Status");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
