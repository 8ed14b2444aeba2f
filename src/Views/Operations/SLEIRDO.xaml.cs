/*
 * A page bound to a DemurrageValidityView that, while visible, runs a repeating timer calling the
 * view model's currentDate in the background. It also keeps two mutually exclusive location
 * switches in step with a "Location" value in SecureStorage ("1" or "2"), and opens or closes a
 * slide menu on tap. OnAppearing calls Start and OnDisappearing calls Stop, and both share the
 * cancellation field, which marks the one timer allowed to keep running.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using VelriVan.ViewModels;
using VelriVan.Views.Others;
using SlideOverKit;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelriVan.Views.Operations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SLEIRDO : ContentPage, IMenuContainerPage
    {
        DemurrageValidityView demurrageValidityView = new DemurrageValidityView();

        /// <summary>
        /// Only the identity of this instance matters: timers compare against it, and its cancel
        /// state is never read.
        /// </summary>
        CancellationTokenSource cancellation;

        public SlideMenuView SlideMenu { get; set; }
        public Action ShowMenuAction { get; set; }
        public Action HideMenuAction { get; set; }

        public SLEIRDO()
        {
            InitializeComponent();

            entryPlateNumber.Keyboard = Keyboard.Create(KeyboardFlags.All);
            entryContainerNumber.Keyboard = Keyboard.Create(KeyboardFlags.All);

            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            this.BindingContext = demurrageValidityView;
            SlideMenu = new MenuPage(this);
        }

        public void Start()
        {
            var cts = new CancellationTokenSource();
            Interlocked.Exchange(ref cancellation, cts);
            // The timer ticks every millisecond and each tick queues currentDate without awaiting
            // it, so calls can overlap.
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // Once Start or Stop swaps in a new instance, this timer returns false and ends,
                // so calling Start twice leaves only the newest timer running.
                if (cts != cancellation) return false;

                Task.Run(async () =>
                {
                    await demurrageValidityView.currentDate();
                });
                return true;
            });
        }
        public void Stop()
        {
            // A fresh instance never matches any timer's captured one, so every running timer
            // stops on its next tick.
            var cts = new CancellationTokenSource();
            cts.Cancel();
            Interlocked.Exchange<CancellationTokenSource>(ref cancellation, cts);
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
            demurrageValidityView.isEnabled = true;
            #region saved location
            // If the value was never stored, the switches keep their XAML state; any value other
            // than "1" or "2" is ignored.
            if (await SecureStorage.GetAsync("Location") != null)
            {
                switch (await SecureStorage.GetAsync("Location"))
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
                    default:
                        break;
                }
            }
            #endregion
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (SlideMenu.IsShown)
                HideMenuAction?.Invoke();
            else
                ShowMenuAction?.Invoke();
        }

        private async void SwitchManila_Toggled(object sender, ToggledEventArgs e)
        {
            if (e.Value == true)
            {
                await SecureStorage.SetAsync("Location", "1");              
                // Turning the other switch off re-enters its handler with a false value, which
                // does nothing, so the two handlers don't loop.
                switchBatangas.IsToggled = false;
            }
        }

        private async void SwitchBatangas_Toggled(object sender, ToggledEventArgs e)
        {
            if (e.Value == true)
            {
                await SecureStorage.SetAsync("Location", "2");
                switchManila.IsToggled = false;
            }
        }
    }
}
