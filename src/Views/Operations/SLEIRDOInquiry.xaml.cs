/*
 * Hosts a page bound to a DemurrageValidityView with a slide-out menu and two switches for picking
 * one of two terminals. While the page is shown, a repeating timer calls the view model's
 * currentDate, and Start and Stop control that timer by swapping the shared cancellation field.
 * The chosen terminal is stored under the SecureStorage key "Location" and is read back each time
 * the page appears.
 */
using VelriVan.ViewModels;
using VelriVan.Views.Operations;
using SlideOverKit;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using VelriVan.ViewModels;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Acr.UserDialogs;
using VelriVan.Views.Others;
using System.Threading;

namespace VelriVan.Views.Operations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SLEIRDOInquiry : ContentPage, IMenuContainerPage
    {
        CancellationTokenSource cancellation;
        public SlideMenuView SlideMenu { get; set; }
        public Action ShowMenuAction { get; set; }
        public Action HideMenuAction { get; set; }
        
        /// <summary>
        /// One view model instance serves as the BindingContext and as the target of the timer
        /// refreshes.
        /// </summary>
        DemurrageValidityView demurrageValidityView = new DemurrageValidityView();
        
        public SLEIRDOInquiry()
        {
            InitializeComponent();
            entryContainerNumber.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = demurrageValidityView;
            SlideMenu = new MenuPage(this);
        }

        /// <summary>
        /// Each call puts a new token source in the field, so any timer started earlier sees a
        /// different instance on its next tick and ends.
        /// </summary>
        public void Start()
        {
            var cancel = new CancellationTokenSource();
            Interlocked.Exchange(ref cancellation, cancel);

            // Device.StartTimer repeats while the callback returns true, so this refreshes the
            // date, time and connection status about every millisecond while the page is shown.
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // Only the reference is compared, so Stop ends the loop by replacing the field,
                // not by the token's cancelled state.
                if (cancel != cancellation) return false;

                Task.Run(async () =>
                {
                    await demurrageValidityView.currentDate();
                });
                return true;
            });
        }

        /// <summary>
        /// Start must follow a Stop to restart the refresh, which OnAppearing does.
        /// </summary>
        public void Stop()
        {
            var cancel = new CancellationTokenSource();
            cancel.Cancel();
            Interlocked.Exchange(ref cancellation, cancel);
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
            demurrageValidityView.isEnabled = true;
            // A stored value other than "1" or "2" leaves both switches unchanged.
            if (await SecureStorage.GetAsync("Location") != null) { 
                string terminal = await SecureStorage.GetAsync("Location");
                switch (terminal)
                {
                    case "1":
                        // Setting IsToggled fires the Toggled handlers, which write the same value
                        // back to storage.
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
            if (e.Value)
            {
                await SecureStorage.SetAsync("Location", "1");
                // Turning the other switch off raises its Toggled with false, which that handler
                // ignores, so the two handlers don't loop.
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
