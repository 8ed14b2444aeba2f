/*
 * Shows a loading page, with no navigation bar or back button, that is bound to an RFSView. When
 * the page appears, it starts a repeating timer that calls currentDate in the background. It then
 * waits two seconds and runs ExecuteServiceItemsCommand. Finally it opens RFSForm and takes itself
 * off the navigation stack, and the timer stops when the page disappears.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelriVan.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace VelriVan.Views.Operations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RFSLoading : ContentPage
    {
        CancellationTokenSource cancellation;
        RFSView rfsView = new RFSView();

        public RFSLoading()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = rfsView;
        }

        public void Start()
        {
            var cts = new CancellationTokenSource();
            // Replacing the shared field makes any earlier timer loop find a different source on
            // its next tick, so that loop ends.
            Interlocked.Exchange(ref cancellation, cts);

            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // Returning false stops Device.StartTimer from scheduling another tick.
                if (cts != cancellation) return false;

                // This task is not awaited, so ticks one millisecond apart can run currentDate
                // calls that overlap.
                Task.Run(async () =>
                {
                    await rfsView.currentDate();
                });
     
                return true;
            });
        }

        public void Stop()
        {
            // Only the new reference ends the loop, because the timer never reads the token.
            var cts = new CancellationTokenSource();
            cts.Cancel();
            Interlocked.Exchange(ref cancellation, cts);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Stop();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            Start();
            rfsView.isEnabled = true;
            await Task.Delay(2000);

            await rfsView.ExecuteServiceItemsCommand();
            await Navigation.PushAsync(new RFSForm(), true);
            // Removing this page after the push keeps the Back button on RFSForm from returning to
            // the loader.
            Navigation.RemovePage(this);
        }
    }
}
