/*
 * A page whose form InitializeComponent builds, bound to its own PreAdviseView. While the page
 * shows, a device timer calls the view model's currentDate on a background task at each tick;
 * OnAppearing starts the timer and OnDisappearing stops it. Start and Stop share the cancellation
 * field, and a timer keeps running only while the source it captured is still the one stored
 * there.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelriVan.ViewModels;
using Xamarin.Forms;

namespace VelriVan.Views.Operations.PreAdvise
{
    /// <summary>
    /// The laden details form; InitializeComponent builds it in code and fills these entries.
    /// </summary>
    public partial class PreAdviseExport
    {
        Entry entryContainerNumber, entryContainerSize, entryMaxGrossWeight, entrySealNo,
            entryBookingReference, entryCommodity, entryDeclaredGrossWeight, entryDamageCode,
            entryShipper, entryPortOfDischarge, entryContainerOperator, entryBillableParty,
            entryContainerTareWeight, entryStowFactor, entryPlateNo, entryRemarks;

        public PreAdviseExport()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = preAdviseView;
        }

        PreAdviseView preAdviseView = new PreAdviseView();

        CancellationTokenSource cancellation;

        public void Start()
        {
            var cts = new CancellationTokenSource();
            Interlocked.Exchange(ref cancellation, cts);
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // Once Stop or a later Start has replaced the stored source, the check fails and
                // returning false ends this timer.
                if (cts != cancellation) return false;

                Task.Run(async () => await preAdviseView.currentDate());
                return true;
            });
        }

        public void Stop()
        {
            // Swapping in a fresh source is what stops the timer; the token itself is never read.
            var cts = new CancellationTokenSource();
            cts.Cancel();
            Interlocked.Exchange(ref cancellation, cts);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Stop();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Start();
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
