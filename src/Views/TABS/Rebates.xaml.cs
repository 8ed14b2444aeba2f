/*
 * Shows a page bound to a TABSView model and keeps refreshing its date while the page is visible.
 * OnAppearing starts a repeating timer and OnDisappearing stops it. Each timer keeps the
 * CancellationTokenSource that was current when it started, and it ends once a different source is
 * in the shared field. A tap toggles the slide menu through the show and hide actions.
 */
using VelriVan.ViewModels;
using VelriVan.Views.Others;
using SlideOverKit;
using System;
using System.Threading.Tasks;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelriVan.Views.TABS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Rebates : ContentPage, IMenuContainerPage
    {
        CancellationTokenSource cancellation;
        /// <summary>
        /// This one instance is both the page's binding context and the model the timer refreshes.
        /// </summary>
        TABSView tabsView = new TABSView();
        public Rebates()
        {
            InitializeComponent();        
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = tabsView;
            SlideMenu = new MenuPage(this);
        }

        public SlideMenuView SlideMenu { get; set; }

        public Action ShowMenuAction { get; set; }

        public Action HideMenuAction { get; set; }
        public void Start()
        {          
            var cts = new CancellationTokenSource();
            // Replacing the field means any earlier timer finds a mismatch on its next tick and
            // ends.
            Interlocked.Exchange(ref cancellation, cts);
            // Returning true keeps the timer repeating every millisecond until Stop.
            // Each tick queues another currentDate call without waiting for the last one.
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                if (cts != cancellation) return false;

                Task.Run(async () =>
                {
                    await tabsView.currentDate();
                });
                return true;
            });

        }
        public void Stop()
        {
            var newCancellation = new CancellationTokenSource();
            newCancellation.Cancel();
            // The timer never checks the token's cancelled state; only the swapped reference ends
            // it.
            Interlocked.Exchange(ref cancellation, newCancellation);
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
            tabsView.isEnabled = true;
        }     
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // If the matching action was never assigned, the tap does nothing.
            if (SlideMenu.IsShown)
            {
                HideMenuAction?.Invoke();
            }
            else
            {
                ShowMenuAction?.Invoke();
            }
        }

    }
}
