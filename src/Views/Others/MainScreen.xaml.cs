/*
 * Main menu page that binds to a MainScreenView, refreshes its currentDate while visible, and
 * routes taps to inquiry screens or the slide menu. OnAppearing starts a repeating timer and sets
 * isEnabled to true; OnDisappearing calls Stop. Start and Stop share the cancellation field: each
 * timer keeps the source it started with and ends once the field holds another.
 */
using VelriVan.ViewModels;
using VelriVan.Views.Operations;
using SlideOverKit;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelriVan.Views.Others
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainScreen : ContentPage, IMenuContainerPage
    {
        CancellationTokenSource cancellation;
        MainScreenView mainScreenView = new MainScreenView();
        public MainScreen()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = mainScreenView;
            // The menu receives this page; ShowMenuAction and HideMenuAction start unset, so the
            // null-conditional calls below do nothing until they are assigned.
            this.SlideMenu = new MenuPage(this);
        }
        public SlideMenuView SlideMenu { get; set; }
        public Action ShowMenuAction { get; set; }
        public Action HideMenuAction { get; set; }



        /// <summary>
        /// Each call ends the timer the call before started. The timer runs until Stop, and each
        /// tick queues a currentDate refresh on the thread pool roughly every millisecond.
        /// </summary>
        public void Start()
        {
            var cancel = new CancellationTokenSource();
            Interlocked.Exchange(ref cancellation, cancel);

            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // This compares references and never reads the token, so a later Start or Stop
                // that swaps the field ends this timer at its next tick.
                if (cancel != cancellation) return false;

                Task.Run(async () => await mainScreenView.currentDate());
                //returning true will mean the timer repeats
                //returning false will mean the timer will stop repeating
                return true;
            });
        }
        public void Stop()
        {
            // A fresh, already cancelled source is swapped in so no running timer's captured
            // source still matches the field.
            var cancel = new CancellationTokenSource();
            cancel.Cancel();
            Interlocked.Exchange(ref cancellation, cancel);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Stop();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.Start();
            this.mainScreenView.isEnabled = true;
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The tapped frame's ClassId picks the screen; an unmatched id falls through the
            // switch and nothing happens.
            string moduleName = (sender as Frame).ClassId;
            switch (moduleName)
            {
                case "Vessel Inquiry":
                    // isEnabled stays false until OnAppearing runs again and sets it back to true.
                    this.mainScreenView.isEnabled = false;
                    await this.Navigation.PushAsync(new VesselSchedule(), true);
                    // Removing this page after the push leaves the new screen in its place on the
                    // stack, so back navigation does not return here.
                    Navigation.RemovePage(this);
                    break;
                case "Operational Inquiry":
                    this.mainScreenView.isEnabled = false;
                    await this.Navigation.PushAsync(new OperationalScreen(), true);
                    Navigation.RemovePage(this);
                    break;
                case "Manifest Inquiry":
                    this.mainScreenView.isEnabled = false;
                    await this.Navigation.PushAsync(new ManifestInquiryScreen(), true);
                    Navigation.RemovePage(this);
                    break;
                case "TABS Inquiry":
                    this.mainScreenView.isEnabled = false;
                    await this.Navigation.PushAsync(new TabsInquiryScreen(), true);
                    Navigation.RemovePage(this);
                    break;

            }
        }

        void TapGestureRecognizer_Tapped_1(System.Object sender, System.EventArgs e)
        {
            // The single handler toggles the slide menu, showing it when hidden and hiding it when
            // shown.
            if (this.SlideMenu.IsShown)
            {
                this.HideMenuAction?.Invoke();
            }
            else
            {
                this.ShowMenuAction?.Invoke();
            }
        }
    }
}
