/*
 * A page that keeps its bound view model refreshed by a repeating timer while visible, picks a
 * slide menu from a stored login flag, and keeps two location switches in step with a "Location"
 * value in secure storage. The constructor binds the view model and starts the menu check.
 * OnAppearing starts the timer and restores the switches from storage. OnDisappearing stops the
 * timer. The switch handlers write the chosen code back to storage.
 */
using VelriVan.Views.Others;
using SlideOverKit;
using System;
using System.Threading;
using System.Threading.Tasks;
 
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using VelriVan.ViewModels;

namespace VelriVan.Views.Operations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BrokerPreEntry : ContentPage, IMenuContainerPage
    {
        /// <summary>
        /// Only the identity of this source matters: each timer callback compares its own source
        /// with this field to know whether it is still the current run.
        /// </summary>
        CancellationTokenSource cancellation;
        BrokerPreEntryView brokerPreEntryView = new BrokerPreEntryView(0);
        public BrokerPreEntry()
        {
            InitializeComponent();
            entryContainerNumber.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = brokerPreEntryView;
            // CheckLogIn is async void, so the constructor returns before SlideMenu is set; until
            // then the tap handler sees null and does nothing.
            CheckLogIn();
        }
        /// <summary>
        /// The menu is MenuPage only when "IsLogIn" is exactly "1"; a missing flag or any other
        /// value gives DefaultPage.
        /// </summary>
        private async void CheckLogIn()
        {
            if(await SecureStorage.GetAsync("IsLogIn") == null)
            {
                this.SlideMenu = new DefaultPage(this);
            }
            else
            {
                if (await SecureStorage.GetAsync("IsLogIn") != "1")
                {
                    this.SlideMenu = new DefaultPage(this);
                }
                else
                {
                    this.SlideMenu = new MenuPage(this);
                }
            }
        }
        public SlideMenuView SlideMenu { get; set; }
        public Action ShowMenuAction { get; set; }
        public Action HideMenuAction { get; set; }
        public void Start()
        {
            CancellationTokenSource ct = new CancellationTokenSource();
            // Swapping in a new source makes any earlier timer return false on its next tick, so
            // only the latest Start keeps running.
            Interlocked.Exchange(ref cancellation, ct);
            // The callback returns true, so the timer fires every millisecond until Stop; each tick
            // queues another currentDate call on a background thread.
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                if (ct != cancellation) return false;

                Task.Run(async () => {
                    await brokerPreEntryView.currentDate();
                });
                return true;
            });
        }

        public void Stop()
        {
            // The timer checks only the reference, not the cancellation state, so installing any
            // new source ends the running timer.
            CancellationTokenSource cts = new CancellationTokenSource();
            cts.Cancel();
            Interlocked.Exchange(ref cancellation, cts);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Stop();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // The timer restarts here because OnDisappearing stops it.
            Start();
            brokerPreEntryView.isEnabled = true;
            // A missing value or "0" becomes "1". A stored value other than "1" or "2" leaves both
            // switches as they are.
            if (await SecureStorage.GetAsync("Location") == null)
                await SecureStorage.SetAsync("Location", "1");
            if (await SecureStorage.GetAsync("Location") == "0")
                await SecureStorage.SetAsync("Location", "1");

            if (await SecureStorage.GetAsync("Location") != null)
            {
                string Location = await SecureStorage.GetAsync("Location");
                switch (Location)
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
            // SlideMenu may still be null while CheckLogIn is awaiting storage.
            if (this.SlideMenu == null) return;
            if (this.SlideMenu.IsShown)
            {
                this.HideMenuAction?.Invoke();
            }
            else
            {
                this.ShowMenuAction?.Invoke();
            }
        }

        /// <summary>
        /// Turning one switch on saves its code and turns the other off. That second switch fires
        /// with false, which is ignored, so the handlers don't loop.
        /// </summary>
        private async void SwitchManila_Toggled(object sender, ToggledEventArgs e)
        {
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
