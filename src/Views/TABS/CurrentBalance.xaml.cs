/*
 * Shows a TABSView as the page's binding context and, while the page is visible, keeps asking it
 * to refresh through currentDate on a timer. OnAppearing starts the timer and OnDisappearing stops
 * it. The cancellation field marks the current timer run, so replacing that field ends the older
 * run. The constructor builds a slide menu, and the tap handler toggles it through ShowMenuAction
 * and HideMenuAction.
 */
#region

using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SlideOverKit;
using VelriVan.ViewModels;

#endregion

namespace VelriVan.Views.TABS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CurrentBalance : ContentPage, IMenuContainerPage
    {
        private CancellationTokenSource cancellation;
        private TABSView tabsView = new TABSView();
        public CurrentBalance()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = tabsView;

            SlideMenu = new Others.MenuPage(this);
        }
        public SlideMenuView SlideMenu { get; set; }
        public Action ShowMenuAction { get; set; }
        public Action HideMenuAction { get; set; }
        public void Start()
        {
            var cts = new CancellationTokenSource();
            // Publishing the new source makes any earlier timer fail its check on its next tick,
            // so calling Start twice still leaves one running timer.
            Interlocked.Exchange(ref cancellation, cts);
            // Fires about every millisecond on the UI thread until Stop; each tick queues another
            // currentDate call on the thread pool, and calls can overlap.
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // Returning false unregisters this timer callback.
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
            // Only the reference is compared, never the token's cancelled state, so swapping in
            // any new source stops the running timer at its next tick.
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
            tabsView.isEnabled = true;
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Tapping when the menu is shown hides it, otherwise it shows it; an unset action
            // makes the tap do nothing.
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
