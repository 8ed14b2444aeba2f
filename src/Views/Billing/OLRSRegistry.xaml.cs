using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace VelriVan.Views.Billing {
    
    
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class OLRSRegistry : ContentPage, SlideOverKit.IMenuContainerPage {
        
        /// <summary>
        /// Identifies the current timer loop; a tick whose own source is no longer this one stops.
        /// </summary>
        private CancellationTokenSource cancellation;

        private ViewModels.OLRSView olrsView = new ViewModels.OLRSView();

        public OLRSRegistry() {
            this.InitializeComponent();

            //customize search entry
            entryBLNo.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
            entryRegistry.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);

            //hide navigation bar
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);

            //ViewModel is the binding context
            BindingContext = olrsView;

            //MenuPage
            SlideMenu = new Others.MenuPage(this);
        }

        public SlideOverKit.SlideMenuView SlideMenu { get; set; }

        public System.Action ShowMenuAction { get; set; }

        public System.Action HideMenuAction { get; set; }

        public void Start() {
            var cts = new CancellationTokenSource();
            Interlocked.Exchange(ref cancellation, cts);
            // Fires every millisecond, and each tick queues currentDate without waiting for the
            // previous call to finish.
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // Returning false ends this timer; that happens once Start or Stop has swapped in
                // another source.
                if (cts != cancellation) return false;

                Task.Run(async () =>
                {
                    await olrsView.currentDate();
                });
                return true;
            });
        }

        public void Stop() {
            // The timer checks only identity, so swapping in any new source stops it; the
            // cancelled state is never read.
            var cts = new CancellationTokenSource();
            cts.Cancel();
            Interlocked.Exchange(ref cancellation, cts);
        }

        protected override void OnDisappearing() {
            base.OnDisappearing();
            Stop();
        }

        protected async override void OnAppearing() {
            base.OnAppearing();
            Start();

            //reset is enabled
            olrsView.isEnabled = true;

            //get the saved terminal location
            if ((await Xamarin.Essentials.SecureStorage.GetAsync("Location")) != null) {
                var locationid = await Xamarin.Essentials.SecureStorage.GetAsync("Location");

                // A stored value other than "1" or "2" leaves both switches untouched.
                switch (locationid) {
                    case "1":
                        // Setting IsToggled raises the Toggled handlers, which write the same
                        // location back to storage.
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

        //open menu
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e) {
            if (SlideMenu.IsShown)
                HideMenuAction?.Invoke();
            else
                ShowMenuAction?.Invoke();
        }

        private async void SwitchManila_Toggled(object sender, ToggledEventArgs e) {
            // Only switching on writes; switching both off keeps the last stored location.
            if (e.Value) {
                await Xamarin.Essentials.SecureStorage.SetAsync("Location", "1");
                switchBatangas.IsToggled = false;
            }
        }

        private async void SwitchBatangas_Toggled(object sender, ToggledEventArgs e) {
            if(e.Value) {
                await Xamarin.Essentials.SecureStorage.SetAsync("Location", "2");
                switchManila.IsToggled = false;
            }
        }
    }
}
