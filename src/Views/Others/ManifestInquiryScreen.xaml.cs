/*
 * A Xamarin.Forms page bound to a ManifestInquiryScreenView that, while visible, repeatedly
 * refreshes the view model's date on a background thread and sends taps on module frames to other
 * pages. OnAppearing starts a timer and OnDisappearing stops it, both by swapping the shared
 * cancellation field. A second tap handler toggles the slide-over menu.
 */
using VelriVan.ViewModels;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelriVan.Views.Others
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManifestInquiryScreen : ContentPage, SlideOverKit.IMenuContainerPage
    {
        public SlideOverKit.SlideMenuView SlideMenu { get; set; }
        public Action ShowMenuAction { get; set; }
        public Action HideMenuAction { get; set; }

        CancellationTokenSource cancellation;
        ManifestInquiryScreenView manifestInquiryScreenView = new ManifestInquiryScreenView();

        public ManifestInquiryScreen()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = manifestInquiryScreenView;

            this.SlideMenu = new MenuPage(this);
        }

        public void Start()
        {
            CancellationTokenSource src = new CancellationTokenSource();
            Interlocked.Exchange(ref cancellation, src);

            // Ticks every millisecond. Each tick queues currentDate on the thread pool without
            // awaiting it, so calls can overlap.
            Device.StartTimer(TimeSpan.FromMilliseconds(1.0), () =>
            {
                // Each timer keeps the source it was started with and ends by returning false once
                // Stop or a later Start has replaced the field. For example, after Start then
                // Stop, the field holds Stop's source, the check fails, and that timer ends on its
                // next tick.
                if (src != cancellation) return false;

                Task.Run(async () =>
                {
                    await manifestInquiryScreenView.currentDate();
                });
                return true;
            });
        }

        public void Stop()
        {
            // Stop does not signal the earlier source. It ends timers only because the field now
            // holds a different instance.
            CancellationTokenSource src = new CancellationTokenSource();
            src.Cancel();
            Interlocked.Exchange(ref cancellation, src);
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
            manifestInquiryScreenView.isEnabled = true;
        }

        async void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            // The tapped Frame's ClassId picks the target page, and an unmatched ID does nothing.
            // For a match, the page is removed from the stack after the push, so going back skips
            // it.
            var moduleName = (sender as Frame).ClassId;

            switch (moduleName)
            {
                case "BOC OLRS Status":
                    manifestInquiryScreenView.isEnabled = false;
                    await Navigation.PushAsync(new VelriVan.Views.Billing.OLRSRegistry());
                    Navigation.RemovePage(this);
                    break;
                case "Billing Inquiry":
                    manifestInquiryScreenView.isEnabled = false;
                    await Navigation.PushAsync(new VelriVan.Views.Billing.InvoicesRegistry());
                    Navigation.RemovePage(this);
                    break;
                case "Import Proforma":
                    manifestInquiryScreenView.isEnabled = false;
                    await Navigation.PushAsync(new ProformaScreen());
                    Navigation.RemovePage(this);
                    break;
            }
        }

        void TapGestureRecognizer_Tapped_1(System.Object sender, System.EventArgs e)
        {
            // The actions may be null, in which case the tap does nothing.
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
