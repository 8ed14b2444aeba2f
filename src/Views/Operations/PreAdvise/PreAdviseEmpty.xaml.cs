/*
 * Shows a page bound to a PreAdviseView that, while visible, runs a repeating timer asking that
 * view model to refresh its date, and keeps two location switches mutually exclusive, storing the
 * choice as "1" or "2" in SecureStorage. OnAppearing starts the timer, turns a missing or "0"
 * location into "1", then sets the switches from the stored value. OnDisappearing stops the timer.
 * Tapping toggles the slide menu built in the constructor through ShowMenuAction or
 * HideMenuAction, whichever is set.
 */
using VelriVan.ViewModels;
using SlideOverKit;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelriVan.Views.Operations.PreAdvise
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreAdviseEmpty : ContentPage, IMenuContainerPage
    {
        /// <summary>
        /// Source of the current timer run; each timer callback compares the source it captured
        /// with this field to know whether it is still current.
        /// </summary>
        CancellationTokenSource cancellation;
        PreAdviseView preAdviseView = new PreAdviseView();
        public PreAdviseEmpty()
        {
            InitializeComponent();
            entryContainerNumber.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            this.BindingContext = preAdviseView;

            SlideMenu = new Others.MenuPage(this);

        }

        public SlideMenuView SlideMenu { get; set; }
        public Action ShowMenuAction { get; set; }
        public Action HideMenuAction { get; set; }

        public void Start()
        {
            var cancel = new CancellationTokenSource();
            // Swapping the field makes any earlier timer fail its check on the next tick and stop,
            // so calling Start twice leaves one live timer.
            Interlocked.Exchange(ref cancellation, cancel);
            Device.StartTimer(TimeSpan.FromMilliseconds(1), delegate
            {
                if (cancel != cancellation) return false;

                // The tick starts currentDate on the thread pool without waiting for it, then
                // returns true to keep the timer firing.
                Task.Run(async () =>
                {
                    await preAdviseView.currentDate();
                });

                return true;
            });
        }

        public void Stop()
        {
            var cts = new CancellationTokenSource();
            cts.Cancel();
            // A new, already-cancelled source is swapped in only so the running timer's identity
            // check fails; the timer never reads its cancelled state.
            Interlocked.Exchange(ref cancellation, cts);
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
            preAdviseView.isEnabled = true;

            // Missing or "0" is rewritten to "1", so the switch below defaults to switchManila.
            if (await SecureStorage.GetAsync("Location") == null) await SecureStorage.SetAsync("Location", "1");
            if (await SecureStorage.GetAsync("Location") == "0") await SecureStorage.SetAsync("Location", "1");

            if (await SecureStorage.GetAsync("Location") != null)
            {
                string loc = await SecureStorage.GetAsync("Location");
                // Any other value leaves both switches unchanged.
                switch (loc)
                {
                    case "1":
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
            // Only turning a switch on writes storage, so the stored value stays with the last
            // switch switched on.
            if (e.Value)
            {
                await SecureStorage.SetAsync("Location", "1");
                switchBatangas.IsToggled = false;
            }
        }

        private async void SwitchBatangas_Toggled(object sender, ToggledEventArgs e)
        {
            if (e.Value)
            {
                await SecureStorage.SetAsync("Location", "2");
                switchManila.IsToggled = false;
            }
        }
    }
}
