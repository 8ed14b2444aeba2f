/*
 * Shows a vessel-details page bound to a VesselParticularsView with the navigation bar hidden, and
 * while the page is visible it repeatedly asks that view model to refresh its current date on a
 * background task. Appearing starts a timer tied to a new cancellation source, and disappearing
 * swaps in another source so the old timer ends itself.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelriVan.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelriVan.Views.Operations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VesselParticulars : ContentPage
    {
        VesselParticularsView vesselParticularsView = new VesselParticularsView();
        public VesselParticulars()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = vesselParticularsView;
        }
        CancellationTokenSource cancellation;
        public void Start()
        {
            var cts = new CancellationTokenSource();
            // Storing this source in the shared field makes it current, so any older timer sees a
            // mismatch and stops.
            Interlocked.Exchange(ref cancellation, cts);
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // Returning false ends the timer once Stop or a later Start has replaced the
                // field.
                if (cts != cancellation) return false;

                Task.Run(async () =>
                {
                    await vesselParticularsView.currentDate();
                });
                return true;
            });
        }
        public void Stop()
        {
            var cts = new CancellationTokenSource();
            cts.Cancel();
            // The timer compares references and never reads the token, so swapping the field is
            // what stops it.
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
            vesselParticularsView.isEnabled = true;
        }   

        /// <summary>
        /// Removes the stored vessel details from the app properties before closing the modal page.
        /// </summary>
        async void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            (Xamarin.Forms.Application.Current.Properties as IDictionary<string, object>).Remove("VesselDetails");
            await Navigation.PopModalAsync();
        }
    }
}
