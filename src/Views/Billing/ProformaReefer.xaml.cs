/*
 * Runs the reefer proforma billing page, bound to one ProformaView whose transType is set to 3.
 * While the page is shown, a fast timer keeps calling proformaView.currentDate on background
 * tasks, and OnDisappearing stops it by swapping the token source. Two location switches mirror a
 * "Location" value in SecureStorage ("1" or "2") and turn each other off. Taps open the slide menu
 * or push modal pages, handing data over through Application.Current.Properties.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VelriVan.ViewModels;
using VelriVan.Models;
using Xamarin.Essentials;
using Acr.UserDialogs;
using VelriVan.Services;
using SlideOverKit;
using VelriVan.Views.Others;

namespace VelriVan.Views.Billing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProformaReefer : ContentPage, IMenuContainerPage
    {
        /// <summary>
        /// This one instance is the binding context and the timer's target, and its reefer data is
        /// what the modal pages receive.
        /// </summary>
        ProformaView proformaView = new ProformaView();
        /// <summary>
        /// Whether a timer keeps running depends on which source object is stored here, not on
        /// whether it is cancelled.
        /// </summary>
        CancellationTokenSource cancellation;
        public ProformaReefer()
        {
            InitializeComponent();
            entryBLNo.Keyboard = Keyboard.Create(KeyboardFlags.Suggestions);
            entryRegistry.Keyboard = Keyboard.Create(KeyboardFlags.Suggestions);

            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            proformaView.transType = 3;
            BindingContext = proformaView;


            SlideMenu = new MenuPage(this);

        }



        public SlideMenuView SlideMenu { get; set; }

        public Action ShowMenuAction { get; set; }

        public Action HideMenuAction { get; set; }


        public void Start()
        {
            CancellationTokenSource cts = new CancellationTokenSource();
            // After this swap, a timer from an earlier Start sees a different source and ends on
            // its next tick.
            Interlocked.Exchange(ref cancellation, cts);
            

            // The timer fires about every millisecond until Stop or another Start replaces the
            // source; each tick queues a new background call to currentDate without awaiting the
            // previous one.
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // This compares references, so the cancelled source that Stop stores also fails
                // the check.
                if (cts != cancellation) return false;

                Task.Run(async () =>
                {
                    await proformaView.currentDate();
                });

                // If you return false, then the timer will be destroyed
                // If you return true, the timer will continue
                return true;
            });
        }
        public void Stop()
        {
            // Stop swaps in an already-cancelled source, so the timer Start began ends on its next
            // tick.
            CancellationTokenSource cts = new CancellationTokenSource();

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
            // Null means no location has been saved, so both switches keep their XAML state. Any
            // value other than "1" or "2" is ignored as well.
            if (await SecureStorage.GetAsync("Location") != null)
            {
                var location = await SecureStorage.GetAsync("Location");
                switch (location)
                {
                    case "1":
                        // Setting IsToggled raises the Toggled handlers below, which write the
                        // same value back and clear the other switch.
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

            
        }
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (SlideMenu.IsShown ==  false)
            {
                // The ?. operator skips the call while no action has been assigned.
                ShowMenuAction?.Invoke();
            }
            else
            {
                HideMenuAction?.Invoke();
            }

        }

        private async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            // ServiceCharges is created with no arguments, so the reefer is handed over through
            // application properties.
            Application.Current.Properties["Reefer"] = proformaView.reefer;
            await Navigation.PushModalAsync(new ServiceCharges(), true);
        }

        private async void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            Application.Current.Properties["ContainerList"] = proformaView.reefer.containerLists;
            await Navigation.PushModalAsync(new ListOfContainers(), true);
        }

        private async void SwitchManila_Toggled(object sender, ToggledEventArgs e)
        {
            // Only switching on has an effect. Switching off stores nothing, so both switches can
            // be off while the last stored location stays.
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
