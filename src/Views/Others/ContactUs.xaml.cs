/*
 * Contact page bound to one shared OthersView instance, with its navigation bar and back button
 * hidden. While the page is visible, a repeating timer refreshes the view model's date. Tapping
 * moves to MainPage and removes this page from the stack.
 */
using VelriVan.ViewModels;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelriVan.Views.Others
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUs : ContentPage
    {
        OthersView othersView = new OthersView();
        public ContactUs()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = othersView;
        }

      

        CancellationTokenSource cancellation;

        public void Start()
        {
            var cts = new CancellationTokenSource();
            // Storing this source as the current one makes any earlier timer's identity check
            // fail, so only the newest timer keeps running.
            Interlocked.Exchange(ref cancellation, cts);
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // The timer stops by comparing identity, not by checking for cancellation.
                // Returning false ends the repeating callback.
                if (cts != cancellation) return false;

                // Each tick starts a new thread-pool task that is not awaited, so several
                // refreshes can overlap.
                Task.Run(async () => await othersView.currentDate());
                return true;
            });
        }

        public void Stop()
        {
            var cts = new CancellationTokenSource();
            cts.Cancel();
            // Replacing the stored source with a fresh one stops the running timer on its next
            // tick, because its captured source no longer matches.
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

            othersView.isEnabled = true;
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            othersView.isEnabled = false;
            await Navigation.PushAsync(new MainPage(), true);
            // Removing this page after the push means going back from MainPage skips this page.
            Navigation.RemovePage(this);
        }
    }
}
