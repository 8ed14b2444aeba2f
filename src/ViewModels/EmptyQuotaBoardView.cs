/*
 * Loads the empty quota board from the service into a bound collection. LoadItemsCommand clears
 * the list, shows a loading dialog, fetches all items on a worker thread and replaces the
 * collection. It then hides the dialog whether or not the fetch failed, and a failure reaches the
 * catch as a generic alert.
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
    public class EmptyQuotaBoardView : BaseView
    {
        /// <summary>
        /// Resolved on every read. When no implementation is registered, a new EmptyQuotaService is
        /// built each time.
        /// </summary>
        public IEmptyQuota<EmptyQuota> emptyQuota => DependencyService.Get<IEmptyQuota<EmptyQuota>>() ?? new EmptyQuotaService();

        public ObservableCollection<EmptyQuota> emptyQuotas
        {
            get => _emptyQuotas;
            set => SetProperty(ref _emptyQuotas, value);
        }

        private ObservableCollection<EmptyQuota> _emptyQuotas = new ObservableCollection<EmptyQuota>();
        public Command LoadItemsCommand { get; set; }
        public EmptyQuotaBoardView()
        {
            emptyQuotas = new ObservableCollection<EmptyQuota>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());
        }

        async Task ExecuteLoadItemsCommand()
        {
            // A second tap while a load is running returns at once.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                emptyQuotas.Clear();

                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => UserDialogs.Instance.ShowLoading("Loading Empty Quota Board..", MaskType.Black));

                await Task.Run(async () =>
                {
                    var items = await emptyQuota.GetItemsAsync();
                    
                    emptyQuotas = new ObservableCollection<EmptyQuota>(items);

                }).ContinueWith((result) =>
                {
                    Device.BeginInvokeOnMainThread(() => { UserDialogs.Instance.HideLoading(); });
                    // GetResult rethrows a fetch exception after the hide is queued. The outer
                    // await therefore fails into the catch, so the error is not lost inside the
                    // continuation.
                    result.GetAwaiter().GetResult();
                });

            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                ShowAlert("Something went wrong, please try again.", "Empty Quota Board");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
