/*
 * Lets the user pick one of two locations with a pair of mutually exclusive switches, saving the
 * choice in secure storage under "Location" as "1" or "2" and restoring it each time the page
 * appears. While the page is visible, a repeating timer asks the view model to refresh its date;
 * OnAppearing starts it and OnDisappearing stops it. Start and Stop share the cancellation field,
 * and each timer callback ends once that field no longer holds the source it was started with.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using VelriVan.Services;
using VelriVan.ViewModels;
using VelriVan.Views.Others;
using SlideOverKit;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelriVan.Views.Operations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TruckStatus : ContentPage, IMenuContainerPage
    {
        #region Fields

        /// <summary>
        /// Used only as a reference identity to tell the live timer from stale ones; its cancelled
        /// state is never read.
        /// </summary>
        CancellationTokenSource cancellation;
        /// <summary>
        /// Also serves as the page's BindingContext, assigned in the constructor.
        /// </summary>
        TruckStatusView truckStatusView = new TruckStatusView();

        #endregion

        #region Constructor

        public TruckStatus()
        {
            InitializeComponent();

            entryPlateNumber.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);

            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = truckStatusView;

            // TapGestureRecognizer_Tapped shows or hides this menu through ShowMenuAction and
            // HideMenuAction.
            SlideMenu = new MenuPage(this);

        }
        #endregion

        #region Properties

        public SlideOverKit.SlideMenuView SlideMenu { get; set; }
        public Action ShowMenuAction { get; set; }
        public Action HideMenuAction { get; set; }

        #endregion

        #region Method
        public void Start()
        {
            var ct = new CancellationTokenSource();
            // Swapping the field makes any timer from an earlier Start return false on its next
            // tick, so repeated Start calls leave a single timer running.
            Interlocked.Exchange(ref cancellation, ct);
            // Returning true keeps the timer repeating until Stop. Each tick refreshes the date
            // through the view model on a worker thread.
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // ct is captured per Start call, so a mismatch means Stop or a newer Start has
                // replaced the field.
                if (ct != cancellation) return false;

                // The refresh is not awaited, so ticks can overlap when currentDate is slow.
                Task.Run(async () =>
                {
                    await truckStatusView.currentDate();
                });

                return true;
            });
        }

        public void Stop()
        {
            // The old source is left untouched; what halts the timer is the reference change
            // checked in the callback.
            var newCancellation = new CancellationTokenSource();
            newCancellation.Cancel();


            Interlocked.Exchange(ref cancellation, newCancellation);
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

            truckStatusView.isEnabled = true;

            // A missing key leaves both switches unchanged, and any value other than "1" or "2"
            // falls through the switch.
            if (await SecureStorage.GetAsync("Location") != null)
            {
                string location = await SecureStorage.GetAsync("Location");

                switch (location)
                {
                    case "1":
                        // Setting IsToggled raises the Toggled handlers, which write the same
                        // value back to storage.
                        switchManila.IsToggled = true;
                        switchBatangas.IsToggled = false;

                        break;

                    case "2":
                        switchManila.IsToggled = false;
                        switchBatangas.IsToggled = true;

                        break;
                }
            }
        }

        #endregion

        #region Events

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (SlideMenu.IsShown)
            {
                HideMenuAction?.Invoke();
            }
            else
            {
                ShowMenuAction?.Invoke();
            }
        }

        private async void SwitchManila_Toggled(object sender, ToggledEventArgs e)
        {
            if (e.Value == true)
            {
                await SecureStorage.SetAsync("Location", "1");

                // Turning the other switch off raises its handler with false, which does nothing,
                // so the two handlers cannot loop.
                switchBatangas.IsToggled = false;
            }
        }

        private async void SwitchBatangas_Toggled(object sender, ToggledEventArgs e)
        {
            if (e.Value == true)
            {
                await SecureStorage.SetAsync("Location", "2");

                // Mirrors the Manila handler, keeping at most one switch on.
                switchManila.IsToggled = false;
            }
        }


        #endregion
    }
}
