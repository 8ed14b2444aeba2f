/*
 * Page bound to a TABSView model that polls the model's currentDate on a timer while the page is
 * visible, and toggles a slide-out menu on tap. OnAppearing starts polling and OnDisappearing
 * stops it; both replace the shared cancellation field, which each timer callback compares against
 * its own captured token source.
 */
using VelriVan.Views.Others;
using SlideOverKit;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VelriVan.ViewModels;
using System.Threading.Tasks;
using System.Threading;

namespace VelriVan.Views.TABS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Transactions : ContentPage, IMenuContainerPage
    {
        /// <summary>
        /// Marks the current polling run; timers compare their captured source against it by
        /// reference and never read its cancel state.
        /// </summary>
        CancellationTokenSource cancellation;
        TABSView tabsView = new TABSView();
        public Transactions()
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
            var ts = new CancellationTokenSource();
            Interlocked.Exchange(ref cancellation, ts);
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // A later Start or Stop replaced the field, so returning false ends this timer on
                // its next tick.
                if (ts != cancellation) return false;

                // Fired without awaiting, so at a 1 ms interval calls to currentDate can overlap.
                Task.Run(async () =>
                {
                    await tabsView.currentDate();
                });
                return true;
            });
        }

        public void Stop()
        {
            // Any new source differs from every captured one, which alone stops a running timer.
            var ts = new CancellationTokenSource();
            ts.Cancel();
            Interlocked.Exchange(ref cancellation, ts);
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
            // Either action may be unset, hence the null-conditional calls.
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
