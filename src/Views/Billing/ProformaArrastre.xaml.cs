/*
 * A Xamarin.Forms page bound to a ProformaView with transType 1, with the navigation bar and back
 * button hidden and a slide-out menu attached. While the page is visible, a repeating device timer
 * keeps calling the view model's currentDate on background tasks, and leaving the page stops it.
 * Two switches pick a location that is stored in SecureStorage as "1" or "2" and restored on
 * appearing. Two tap handlers put arrastre data into Application.Current.Properties before pushing
 * modal pages.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelriVan.Models;
using VelriVan.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using SlideOverKit;
using Acr.UserDialogs;
using VelriVan.Views.Others;

namespace VelriVan.Views.Billing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProformaArrastre : ContentPage , IMenuContainerPage
    {
        private ProformaView proformaView = new ViewModels.ProformaView();
        CancellationTokenSource cancellation;
        public ProformaArrastre()
        {
            InitializeComponent();

            // Both entries capitalize every character as it is typed.
            entryBLNo.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
            entryRegistry.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);

            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            proformaView.transType = 1;
            BindingContext = proformaView;
            // The menu tap handler reads SlideMenu.IsShown, so SlideMenu must be set here before
            // any tap.
            SlideMenu = new Others.MenuPage(this);
        }

        #region Interface
        public SlideMenuView SlideMenu { get; set; }
        /// <summary>
        /// These actions are assigned outside this class, and the tap handler invokes them with ?.
        /// so a null action does nothing.
        /// </summary>
        public Action ShowMenuAction { get; set; }
        public Action HideMenuAction { get; set; }
        #endregion

        #region Timer
        public void Start()
        {
            // Each call swaps in a fresh source, and the timer closure keeps its own reference. It
            // returns false once the field points elsewhere, so only the latest timer survives.
            // Ticks every millisecond start unawaited tasks, so currentDate calls can overlap.
            var cts = new CancellationTokenSource();
            Interlocked.Exchange(ref cancellation, cts);
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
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
            // Any running timer stops on its next tick because the reference no longer matches;
            // the Cancel call itself is not what the timer checks.
            var cts = new CancellationTokenSource();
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
            Start();
            proformaView.isEnabled = true;
            // Null means no location was saved, so the switches stay as they are. Any value other
            // than "1" or "2" also changes nothing.
            if (await SecureStorage.GetAsync("Location") != null)
            {
                string loc = await SecureStorage.GetAsync("Location");
                switch (loc)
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

        #region menu Button
        void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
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
        #endregion

        #region Service Charges
        private async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            Xamarin.Forms.Application.Current.Properties["Arrastre"] = proformaView.arrastre;
            await Navigation.PushModalAsync(new ServiceCharges(), true);
        }
        #endregion

        private async void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            // Throws if arrastre is null.
            Xamarin.Forms.Application.Current.Properties["ContainerList"] = proformaView.arrastre.containerLists;
            await Navigation.PushModalAsync(new ListOfContainers(), true);
        }

        private async void SwitchManila_Toggled(object sender, ToggledEventArgs e)
        {
            // Only switching on acts. Switching off leaves storage unchanged, so both switches can
            // be off while "Location" still holds the last choice.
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
