/*
 * Shows a full-screen page with no back button or navigation bar, bound to a DetailsView. While
 * the page is visible, a device timer calls currentDate on a background task. OnAppearing starts
 * the timer and loads items, and OnDisappearing swaps in a new token source so the running timer
 * callback stops itself. A tap closes the modal page.
 */
using VelriVan.ViewModels;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelriVan.Views.Billing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceCharges : ContentPage
    {
        /// <summary>
        /// Marks the current timer run. Each Start or Stop replaces it, and a callback that holds a
        /// different instance ends its timer.
        /// </summary>
        CancellationTokenSource cancellation;

        DetailsView detailsView = new DetailsView();
        public ServiceCharges()
        {
            InitializeComponent();
            Xamarin.Forms.NavigationPage.SetHasBackButton(this, false);
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = detailsView;
        }
        public void Start()
        {
            var cts = new CancellationTokenSource();
            Interlocked.Exchange(ref cancellation, cts);
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // Returning false stops this timer, so an earlier run ends once Start or Stop has
                // swapped in another source.
                if (cts != cancellation) return false;

                Task.Run(async () =>
                {
                    await detailsView.currentDate();
                });
                return true;
            }
            );
        }
        public void Stop()
        {
            // Only the reference swap stops the timer; the cancelled state itself is never checked
            // here.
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
            #region timer
            Start();
            #endregion
            detailsView.ExecuteLoadItemsCommand();
            detailsView.isEnabled = true;

        }

        async void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
