/*
 * Code-behind for a page where the user enters a container number and picks one of two locations
 * with a pair of switches that turn each other off. The chosen location is kept in SecureStorage
 * under "Location" as "1" or "2" and read back into the switches each time the page appears. While
 * the page is shown, a timer keeps calling the view model's currentDate; leaving the page stops
 * it. The slide menu is chosen from the stored "IsLogIn" flag and is shown or hidden through
 * actions assigned from outside.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using VelriVan.Views.Others;
using VelriVan.ViewModels;
using SlideOverKit;
using VelriVan.Models;
using Xamarin.Forms.Xaml;

namespace VelriVan.Views.Operations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContainerInquiry : ContentPage, IMenuContainerPage
    {
        /// <summary>
        /// Marks the active timer: a timer keeps running only while this still refers to the source
        /// it captured, so Start and Stop end older timers by replacing it.
        /// </summary>
        CancellationTokenSource cancellation;
        private ContainerInquiryView containerInquiryView = new ContainerInquiryView();
        public ContainerInquiry()
        {
            InitializeComponent();

            // Capitalizes each character typed into the container number entry.
            entryContainerNumber.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);

            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = containerInquiryView;


            // Runs without being awaited, so SlideMenu stays null until the stored login flag is
            // read; a tap before then shows no menu.
            CheckLogIn();
        }
        /// <summary>
        /// A missing flag and any value other than "1" both give DefaultPage; only "1" gives
        /// MenuPage.
        /// </summary>
        private async void CheckLogIn()
        {
            if (await SecureStorage.GetAsync("IsLogIn") == null)
            {
                SlideMenu = new DefaultPage(this);
            }
            else
            {
                if (await SecureStorage.GetAsync("IsLogIn") != "1")
                {

                    SlideMenu = new DefaultPage(this);
                }
                else
                {
                    SlideMenu = new MenuPage(this);
                }
            }

        }
        public SlideMenuView SlideMenu { get; set; }

        public Action ShowMenuAction { get; set; }
        public Action HideMenuAction { get; set; }

        public void Start()
        {
            var cts = new CancellationTokenSource();
            Interlocked.Exchange(ref cancellation, cts);
            // Fires every millisecond until Stop or another Start replaces the source; each tick
            // queues another currentDate call on the thread pool.
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            { 
                // This is a reference comparison: once the field is replaced, this closure's
                // source no longer matches, and returning false ends this timer.
                if (cts != cancellation) return false;

                Task.Run(async () => { await containerInquiryView.currentDate(); });

                return true; 
            });
        }
        public void Stop()
        {
            // The running timer is never cancelled here; it stops on its next tick, when it sees
            // that the field no longer holds its source.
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
            containerInquiryView.isEnabled = true;

            // A missing value or "0" becomes "1", so a first visit starts with the first switch
            // on.
            if (await SecureStorage.GetAsync("Location") == null)
                await SecureStorage.SetAsync("Location", "1");

            if (await SecureStorage.GetAsync("Location") == "0")
                await SecureStorage.SetAsync("Location", "1");

            if (await SecureStorage.GetAsync("Location") != null)
            {
                var location = await SecureStorage.GetAsync("Location");

                // Any stored value other than "1" or "2" leaves both switches as they were.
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
            if (SlideMenu == null) return;
            if (SlideMenu.IsShown) { HideMenuAction?.Invoke(); } else { ShowMenuAction?.Invoke(); }
        }

        private async void SwitchManila_Toggled(object sender, ToggledEventArgs e)
        {
            // Only the switch being turned on saves its code and turns the other off; turning a
            // switch off saves nothing and leaves the stored value unchanged.
            if(e.Value)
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
