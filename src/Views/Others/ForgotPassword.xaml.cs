/*
 * A page with no back button or navigation bar, bound to an OthersView instance. While it is
 * visible, a timer runs othersView.currentDate on a background task on every tick. OnAppearing
 * starts the timer and sets isEnabled back to true, and OnDisappearing stops the timer. A tap
 * pushes LogInPage and then removes this page.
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
    public partial class ForgotPassword : ContentPage
    {
        OthersView othersView = new OthersView();

        public ForgotPassword()
        {
            InitializeComponent();

            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = othersView;
        }

        
        /// <summary>
        /// Only the timer whose captured source is still stored here keeps running, because Start
        /// and Stop each swap in a new instance.
        /// </summary>
        CancellationTokenSource cancellation;

        public void Start()
        {
            var cts = new CancellationTokenSource();
            Interlocked.Exchange(ref cancellation, cts);
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // Returning false ends this timer once a later Start or Stop has replaced its
                // source.
                if (cts != cancellation) return false;

                // The task is not awaited, so the next tick does not wait for currentDate to
                // finish.
                Task.Run(async () => await othersView.currentDate());
                return true;
            });
        }

        public void Stop()
        {
            // Stop works by replacing the stored source, which makes the check in the running
            // timer's callback fail.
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
            othersView.isEnabled = true;
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Set to false before the push; OnAppearing sets it back to true when the page shows
            // again.
            othersView.isEnabled = false;
            await Navigation.PushAsync(new LogInPage());

            // Removed after the push, so LogInPage takes this page's place in the navigation
            // stack.
            Navigation.RemovePage(this);
        }
    }
}
