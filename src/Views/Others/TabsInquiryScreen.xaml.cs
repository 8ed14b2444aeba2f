/*
 * A page that, while visible, keeps asking its view model to refresh the current date on a timer,
 * and sends taps on frames to other pages chosen by each frame's ClassId. OnAppearing calls Start,
 * which installs a fresh cancellation source that the timer captures. OnDisappearing calls Stop,
 * which swaps in a different source, so the running timer sees the mismatch and ends. A second tap
 * handler opens or closes the slide menu that this page hosts as a menu container.
 */
using VelriVan.ViewModels;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SlideOverKit;

namespace VelriVan.Views.Others
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabsInquiryScreen : ContentPage, IMenuContainerPage
    {
        /// <summary>
        /// The same view model instance serves as the binding context and receives the timer's
        /// currentDate calls.
        /// </summary>
        TabsInquiryScreenView tabsInquiryScreenView = new TabsInquiryScreenView();

        CancellationTokenSource cancellation;
        public TabsInquiryScreen()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = tabsInquiryScreenView;
            SlideMenu = new MenuPage(this);
        }

        public SlideMenuView SlideMenu { get; set; }

        public Action ShowMenuAction { get; set; }

        public Action HideMenuAction { get; set; }

        public void Start()
        {
            var cts = new CancellationTokenSource();
            Interlocked.Exchange(ref cancellation, cts);
            // Returning true keeps this timer firing about every millisecond until Stop or another
            // Start replaces the source. Each tick queues currentDate on a thread-pool thread.
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // After Stop or a later Start, the field holds a different object, so returning
                // false ends this older timer.
                if (cts != cancellation) return false;

                Task.Run(async () =>
                {
                    await tabsInquiryScreenView.currentDate();
                });

                return true;
            });
        }

        public void Stop()
        {
            // The swapped-in source is already cancelled; ending the timer comes from the
            // reference check in Start, not from this cancellation.
            var cts = new CancellationTokenSource();
            cts.Cancel();
            Interlocked.Exchange(ref cancellation, cts);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Stop();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Start();

            // The tap handler sets this to false before navigating, and it is set back to true
            // each time the page appears.
            tabsInquiryScreenView.isEnabled = true;
        }

        async void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            // A ClassId matching no case falls to default and does nothing.
            string moduleName = (sender as Frame).ClassId;

            switch (moduleName)
            {
                case "TABS Transactions":
                    tabsInquiryScreenView.isEnabled = false;
                    await Navigation.PushAsync(new VelriVan.Views.TABS.Transactions(), true);
                    // Removing this page after the push leaves the new page in its place, so going
                    // back does not return here.
                    Navigation.RemovePage(this);
                    break;
                case "TABS Current Balance":
                    tabsInquiryScreenView.isEnabled = false;
                    await Navigation.PushAsync(new VelriVan.Views.TABS.CurrentBalance(), true);
                    Navigation.RemovePage(this);
                    break;
                case "TABS Penalties":
                    tabsInquiryScreenView.isEnabled = false;
                    await Navigation.PushAsync(new VelriVan.Views.TABS.Penalties(), true);
                    Navigation.RemovePage(this);
                    break;
                case "TABS Rebates":
                    tabsInquiryScreenView.isEnabled = false;
                    await Navigation.PushAsync(new VelriVan.Views.TABS.Rebates(), true);
                    Navigation.RemovePage(this);
                    break;
                default:
                    break;
            }
        }

        void TapGestureRecognizer_Tapped_1(System.Object sender, System.EventArgs e)
        {
            // The menu toggles on IsShown, and each action runs only if it has been assigned.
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
