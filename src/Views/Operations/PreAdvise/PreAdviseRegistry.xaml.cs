/*
 * A page that shows a PreAdviseView as its binding context, refreshes it on a repeating timer
 * while visible, and keeps a Manila/Batangas switch pair mutually exclusive. The chosen location
 * is kept in secure storage under "Location" as "1" or "2", and it is restored when the page
 * appears. OnAppearing calls Start and OnDisappearing calls Stop, so the timer only runs while the
 * page is shown. A tap toggles the slide menu, and a button opens the export page modally.
 */
using SlideOverKit;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using VelriVan.Views.Others;
using VelriVan.ViewModels;

namespace VelriVan.Views.Operations.PreAdvise
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreAdviseRegistry : ContentPage, IMenuContainerPage
    {
        /// <summary>
        /// Marks the current timer run; Start and Stop each swap in a new source, and a timer whose
        /// captured source no longer matches this field ends itself.
        /// </summary>
        private CancellationTokenSource cancellation;
        PreAdviseView preAdviseView = new PreAdviseView();

        public PreAdviseRegistry()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = preAdviseView;
            SlideMenu = new MenuPage(this);
        }

        public SlideMenuView SlideMenu { get; set; }
        public Action ShowMenuAction { get; set; }
        public Action HideMenuAction { get; set; }

        public void Start()
        {
            var cts = new CancellationTokenSource();
            Interlocked.Exchange(ref cancellation, cts);
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // Returning false tells Device.StartTimer to stop repeating, so once Start or Stop
                // replaces the field, this older timer ends on its next tick.
                if (cts != cancellation) return false;

                // Runs currentDate off the UI thread; ticks don't wait for earlier runs, so calls
                // may overlap.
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
            // The swap alone stops the timer, because the running timer's reference comparison now
            // fails.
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

            preAdviseView.isEnabled = true;

            // A missing value or "0" both become "1", so Manila is the default; only "1" and "2"
            // set the switches, and any other value leaves them as they are.
            if (await SecureStorage.GetAsync("Location") == null)
                await SecureStorage.SetAsync("Location", "1");


            if (await SecureStorage.GetAsync("Location") == "0")
                await SecureStorage.SetAsync("Location", "1");

            if (await SecureStorage.GetAsync("Location") != null)
            {
                var preAdviseLocation = await SecureStorage.GetAsync("Location");

                switch (preAdviseLocation)
                {
                    case "1":
                        {
                            switchManila.IsToggled = true;
                            switchBatangas.IsToggled = false;
                        }
                        break;

                    case "2":
                        {
                            switchManila.IsToggled = false;
                            switchBatangas.IsToggled = true;
                        }
                        break;
                }
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // If neither action has been assigned, the null-conditional calls do nothing and the
            // tap has no effect.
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
                // Turning the other switch off raises its Toggled with Value false, which that
                // handler ignores, so the two handlers don't trigger each other endlessly.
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

        private async void Button_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new PreAdviseExport());
        }
    }
}
