/*
 * The page binds to one EmptyQuotaBoardView, picks which slide menu to attach from a stored login
 * flag, and, while visible, runs a repeating timer that asks the view model to refresh its current
 * date. OnAppearing calls Start and OnDisappearing calls Stop; both replace the shared
 * cancellation source, and each timer tick keeps running only while its own source is still the
 * current one.
 */
using System;
using VelriVan.Services;
using VelriVan.ViewModels;
using VelriVan.Views.Operations;
using VelriVan.Views.Others;
using SlideOverKit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Threading;
using Acr.UserDialogs;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace VelriVan.Views.Operations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmptyQuotaBoard : ContentPage, IMenuContainerPage
    {
        /// <summary>
        /// Shared by Start, Stop and the timer callbacks; only the identity of the stored source
        /// matters, since ticks compare references rather than checking cancellation.
        /// </summary>
        CancellationTokenSource cancellation;
        EmptyQuotaBoardView emptyQuotaBoardView = new EmptyQuotaBoardView();

        public EmptyQuotaBoard()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = emptyQuotaBoardView;

            CheckLogIn();
        }

        /// <summary>
        /// Async void, so the constructor does not wait and SlideMenu stays null until the storage
        /// reads finish. A missing key or any value other than "1" gives DefaultPage; only "1"
        /// gives MenuPage.
        /// </summary>
        async void CheckLogIn()
        {
            if (await SecureStorage.GetAsync("IsLogIn") == null)
                SlideMenu = new DefaultPage(this);
            else
            {
                if (await SecureStorage.GetAsync("IsLogIn") != "1")
                {
                    SlideMenu = new DefaultPage(this);
                }
                else
                {
                    SlideMenu = new MenuPage(this);
                }
            }
        }

        public SlideOverKit.SlideMenuView SlideMenu
        {
            get;
            set;
        }

        public Action ShowMenuAction
        {
            get;
            set;
        }

        public Action HideMenuAction
        {
            get;
            set;
        }

        public void Start()
        {
            var ct = new CancellationTokenSource();
            // After this swap, an older timer sees a different source on its next tick and returns
            // false.
            Interlocked.Exchange(ref cancellation, ct);

            // The timer repeats every millisecond until Stop or another Start replaces the source.
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                if (ct != cancellation) return false;

                // Each tick queues the refresh on the thread pool without awaiting it, so slow
                // refreshes can overlap.
                Task.Run(async () =>
                {
                    await emptyQuotaBoardView.currentDate();
                });

                return true;
            });
        }

        public void Stop()
        {
            var ct = new CancellationTokenSource();
            ct.Cancel();
            // Stop swaps in a source that is already cancelled, so the timer holding ct ends.
            Interlocked.Exchange(ref cancellation, ct);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Stop();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            Start();

            emptyQuotaBoardView.isEnabled = true;
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // A tap before CheckLogIn has assigned SlideMenu shows no menu.
            if (SlideMenu == null) return;
            // Toggles by the menu's current state; an unset action makes the tap do nothing.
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
