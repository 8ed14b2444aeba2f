/*
 * Shows a modal page bound to an RFSList view model and refreshes its date on a timer while the
 * page is visible. Picking a service copies that service's fields into the view model. When the
 * page disappears, subscribers receive the view model's details. Start and Stop share the
 * cancellation field, and each timer ends once that field holds a newer token source.
 */
using VelriVan.Models;
using VelriVan.ViewModels;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelriVan.Views.Operations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RFSServiceList : ContentPage
    {
        CancellationTokenSource cancellation;

        public event EventHandler<object> CallbackEvent;

        protected override void OnDisappearing()
        {
            // Raised before Stop, so subscribers get rfsDetails as it stands when the page leaves.
            CallbackEvent?.Invoke(this, rfsList.rfsDetails);
            Stop();
        }

        VelriVan.ViewModels.RFSList rfsList = new VelriVan.ViewModels.RFSList();

        public RFSServiceList()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            entryService.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
            BindingContext = rfsList;
        }

        public void Start()
        {
            var cts = new CancellationTokenSource();
            Interlocked.Exchange(ref cancellation, cts);

            // Each 1 ms tick starts currentDate on a thread-pool task without waiting, so runs can
            // overlap.
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // Any later Start or Stop replaces the field, so this check fails and returning
                // false ends this timer.
                if (cts != cancellation) return false;

                Task.Run(async () => {
                    await rfsList.currentDate();
                });

                return true;
            });
        }

        public void Stop()
        {
            // Replacing the field, not cancelling the old source, is what stops the timer.
            var cts = new CancellationTokenSource();
            cts.Cancel();
            Interlocked.Exchange(ref cancellation, cts);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Start();
            rfsList.isEnabled = true;
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private void CollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores a cleared selection and items that are not ServiceData.
            if (e.CurrentSelection.FirstOrDefault() as ServiceData == null)
                return;

            var item = e.CurrentSelection.FirstOrDefault() as ServiceData;
            rfsList.tariffRates = item.tariffRates;
            rfsList.stringToSearch = item.serviceDescription;
            rfsList.serviceDescription = item.serviceDescription;
            rfsList.serviceCode = item.serviceCode;
        }
    }
}
