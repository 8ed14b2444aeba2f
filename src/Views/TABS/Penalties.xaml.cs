/*
 * A page that shows a slide-over menu and, while visible, keeps asking its view model, which is
 * also its binding context, to run currentDate. OnAppearing starts a timer loop and OnDisappearing
 * stops it. Each Start stores a fresh token source, and a loop keeps running only while its own
 * source is the one stored.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SlideOverKit;
using VelriVan.ViewModels;
using VelriVan.Views.Others;

namespace VelriVan.Views.TABS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Penalties : ContentPage, IMenuContainerPage
    {
        public SlideMenuView SlideMenu { get; set; }
        public Action ShowMenuAction { get; set; }
        public Action HideMenuAction { get; set; }
        /// <summary>
        /// Holds the token source of the active timer loop; timers compare against it by reference.
        /// </summary>
        CancellationTokenSource cancellation;
        TABSView tabsView = new TABSView();

        public Penalties()
        {
            InitializeComponent();

            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = tabsView;
            SlideMenu = new MenuPage(this);
        }

        public void Start()
        {
            var cts = new CancellationTokenSource();
            Interlocked.Exchange(ref cancellation, cts);
            // Returning true keeps the timer firing about every millisecond until Stop ends
            // it. Each tick queues currentDate on the thread pool without awaiting it, so calls
            // can overlap.
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // Once Start or Stop has replaced the source, this loop ends, so only the latest
                // Start keeps running.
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
            // The new source is cancelled, but only its replacing the stored one makes the running
            // timer stop on its next tick.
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
            // Toggles the menu by its current state; if an action is unassigned, the tap does
            // nothing.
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
