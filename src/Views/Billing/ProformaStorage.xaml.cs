/*
 * Runs a storage proforma page bound to a ProformaView with transType 2. While the page is
 * visible, a repeating timer keeps calling currentDate in the background. The page restores and
 * saves a Manila or Batangas location choice in SecureStorage as "1" or "2". Before opening a
 * modal page, it places storage data in Application.Current.Properties.
 */
using VelriVan.ViewModels;
using SlideOverKit;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelriVan.Views.Billing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProformaStorage : ContentPage, IMenuContainerPage
    {
        /// <summary>
        /// This one instance is the page's BindingContext and the source of the data handed to the
        /// modal pages.
        /// </summary>
        ProformaView proformaView = new ProformaView();
        /// <summary>
        /// Holds the current generation marker: a timer loop keeps running only while the source it
        /// captured is still the one stored here.
        /// </summary>
        private CancellationTokenSource cancellation;

        public ProformaStorage()
        {

            InitializeComponent();
            entryBLNo.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
            entryRegistry.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            proformaView.transType = 2;
            BindingContext = proformaView;

            SlideMenu = new Others.MenuPage(this);
        }
        public SlideMenuView SlideMenu { get;set; }
        public Action ShowMenuAction { get; set; }
        public Action HideMenuAction { get; set; }

        public void Start()
        {
            var cts = new CancellationTokenSource();
            Interlocked.Exchange(ref cancellation, cts);
            // Returning true re-arms the timer about every millisecond, and each tick starts a
            // background task without awaiting it, so calls to currentDate may overlap.
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // Returning false ends this loop once Start or Stop has swapped in another source.
                if (cts != cancellation) return false;

                Task.Run(async () =>
                {
                    await proformaView.currentDate();
                });
                return true;
            });
        }

        public void Stop()
        {
            // The loops compare references rather than checking the token, so swapping in any new
            // source is what ends the running loop.
            var cts = new CancellationTokenSource();
            cts.Cancel();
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
            proformaView.isEnabled = true;

            // Any stored value other than "1" or "2" leaves both switches unchanged.
            if (await SecureStorage.GetAsync("Location") != null)
            {
                var location = await SecureStorage.GetAsync("Location");

                switch (location)
                {
                    case "1":
                        // Setting IsToggled raises the Toggled handlers, which write the same
                        // value back.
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
        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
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
        async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            Application.Current.Properties["Storage"] = proformaView.storage;
            await Navigation.PushModalAsync(new ServiceCharges(), true);
        }
        async void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            Application.Current.Properties["ContainerList"] = proformaView.storage.containerLists;
            await Navigation.PushModalAsync(new ListOfContainers(), true);
        }

        async void SwitchManila_Toggled(object sender, ToggledEventArgs e)
        {
            // Only turning a switch on writes a value. The other switch is then turned off, and
            // its handler receives false and writes nothing.
            if (e.Value == true)
            {
                await SecureStorage.SetAsync("Location", "1");
                switchBatangas.IsToggled = false;
            }
        }

        async void SwitchBatangas_Toggled(object sender, ToggledEventArgs e)
        {
            if (e.Value == true)
            {
                await SecureStorage.SetAsync("Location", "2");
                switchManila.IsToggled = false;
            }
        }
    }
}
