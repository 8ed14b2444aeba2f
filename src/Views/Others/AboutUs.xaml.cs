/*
 * Shows the about page bound to an AboutUsView. While the page is visible, a device timer calls
 * currentDate on a background task at each tick, until Stop or a new Start stores another
 * cancellation source.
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
    public partial class AboutUs : ContentPage
    {
        AboutUsView aboutUsView = new AboutUsView();

        public AboutUs()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = aboutUsView;
        }

        CancellationTokenSource cancellation;

        public void Start()
        {
            var cts = new CancellationTokenSource();
            Interlocked.Exchange(ref cancellation, cts);
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // Ends this timer once Stop or a new Start has replaced the source it captured.
                if (cts != cancellation) return false;

                Task.Run(async () => await aboutUsView.currentDate());
                return true;
            });
        }

        public void Stop()
        {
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

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Pushes a new MainPage and then removes this page, so going back does not return
            // here.
            await Navigation.PushAsync(new MainPage(), true);
            Navigation.RemovePage(this);
        }
    }
}
