/*
 * Code-behind for an invoice page bound to an InvoiceView view model, with a slide-out menu, a
 * location setting and invoice selection. While the page is visible, a timer calls currentDate on
 * the view model over and over. OnAppearing starts that timer, and OnDisappearing stops it by
 * replacing the shared cancellation field. Location is kept in SecureStorage as "1" or "2",
 * restored on appearing, and the two switches are kept mutually exclusive.
 */
using VelriVan.Models;
using VelriVan.Services;
using VelriVan.ViewModels;
using VelriVan.Views.Others;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace VelriVan.Views.Billing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InvoicesRegistry : ContentPage, SlideOverKit.IMenuContainerPage
    {
        /// <summary>
        /// Each timer compares its own token to this field by reference, so replacing the field
        /// ends every older timer.
        /// </summary>
        CancellationTokenSource cancellation;

        InvoiceView invoiceView = new InvoiceView();

        public InvoicesRegistry()
        {
            InitializeComponent();

            entryBLNo.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
            entryRegistry.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);

            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);

            this.BindingContext = invoiceView;

            SlideMenu = new MenuPage(this);
        }

        public SlideOverKit.SlideMenuView SlideMenu { get; set; }
        public Action ShowMenuAction { get; set; }
        public Action HideMenuAction { get; set; }

        public void Start()
        {
            var cts = new CancellationTokenSource();
            Interlocked.Exchange(ref cancellation, cts);
            // Each 1 ms tick hands currentDate to the thread pool without waiting for it, so these
            // calls can overlap.
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // Returning false stops this timer once Start or Stop has swapped in another
                // token.
                if (cts != cancellation) return false;

                Task.Run(async () =>
                {
                    await invoiceView.currentDate();
                });

                return true;
            });
        }

        public void Stop()
        {
            // Stop installs a fresh token that no timer holds, and timers only check identity, so
            // every running timer ends on its next tick.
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
            invoiceView.isEnabled = true;

            if (await SecureStorage.GetAsync("Location") != null)
            {
                var location = await SecureStorage.GetAsync("Location");
                // Only "1" and "2" set the switches; any other stored value leaves them unchanged.
                switch (location)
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
            // The same tap opens the slide menu when it is hidden and closes it when it is shown.
            if (SlideMenu.IsShown)
                HideMenuAction?.Invoke();
            else
                ShowMenuAction?.Invoke();
        }

        private async void CollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // are there no selected items?
            if (e.CurrentSelection.FirstOrDefault() as InvoiceNumber == null) return;

            // The selected invoice is put in the app-wide Properties dictionary before the modal
            // page is pushed.
            Application.Current.Properties["InvoiceNumber"] = e.CurrentSelection.FirstOrDefault() as InvoiceNumber;
            await Navigation.PushModalAsync(new InvoiceInfo(), true);
        }

        private async void SwitchManila_Toggled(object sender, ToggledEventArgs e)
        {
            // Turning this switch on clears the other, whose Toggled(false) then does nothing;
            // turning a switch off never clears the stored location.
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
