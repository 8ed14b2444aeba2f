/*
 * A page without a navigation bar or back button, bound to a BaseView, that keeps calling
 * baseView.currentDate on background tasks while it is visible. OnAppearing starts a timer
 * requested at 1 ms intervals, and OnDisappearing stops it. Start and Stop coordinate only through
 * the shared cancellation field.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelriVan.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelriVan.BaseForm
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class BasePage : ContentPage
    {
        BaseView baseView;
        /// <summary>
        /// Whichever source was installed last; the running timer keeps going only while this still
        /// holds its own source.
        /// </summary>
        private CancellationTokenSource cancellation;

        public BasePage()
        {
            baseView = new BaseView();

            InitializeComponent();

            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = baseView;
        }

        public void Start()
        {
            var cts = new CancellationTokenSource();
            Interlocked.Exchange(ref cancellation, cts);
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // Ends the timer on the first tick after Stop or another Start replaces the source;
                // only the reference is compared, never the token.
                if (cancellation != cts)
                    return false;

                // Not awaited, so a slow call can overlap calls started by later ticks.
                Task.Run(async () => {await baseView.currentDate(); });
                return true;
            });
        }

        public void Stop()
        {
            // The timer checks which source is installed, not whether it is cancelled, so
            // installing any new source is what stops it.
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

            this.Start();

            baseView.isEnabled = true;
        }
    }
}
