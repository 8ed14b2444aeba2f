/*
 * A Xamarin.Forms page that binds to one OperationalScreenView, keeps refreshing its date on a
 * repeating timer while visible, and opens a module page when a tile is tapped. OnAppearing starts
 * the timer and OnDisappearing stops it. Start and Stop share the cancellation field, and each
 * timer callback keeps running only while the field still holds the source it captured. A module
 * tap clears isEnabled, pushes the target page and then removes this page from the navigation
 * stack. The page also exposes a slide-over menu that a second tap handler opens and closes.
 */
using VelriVan.ViewModels;
using VelriVan.Views.Operations;
using Newtonsoft.Json.Linq;
using SlideOverKit;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelriVan.Views.Others
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OperationalScreen : ContentPage, IMenuContainerPage
    {
        /// <summary>
        /// Identifies the live timer. Ticks compare this reference with the source they captured,
        /// so the reference matters here, not its cancelled state.
        /// </summary>
        CancellationTokenSource cancellation;

        /// <summary>
        /// One view-model instance serves as the binding context and is shared by the timer and the
        /// tap handlers.
        /// </summary>
        OperationalScreenView operationalScreenView = new OperationalScreenView();
        public OperationalScreen()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = operationalScreenView;

            this.SlideMenu = new MenuPage(this);
        }

        public SlideMenuView SlideMenu { get; set; }
        public Action ShowMenuAction { get; set; }
        public Action HideMenuAction { get; set; }

        public void Start()
        {
            CancellationTokenSource cts = new CancellationTokenSource();
            // Replacing the field makes any timer from an earlier Start see a mismatch on its next
            // tick and end, so repeated calls leave one running timer.
            Interlocked.Exchange(ref cancellation, cts);
            // Returning true keeps the timer repeating until Stop. Each tick
            // queues currentDate on a thread-pool task.
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // Returning false ends this Device timer after Stop or a later Start has replaced
                // the field.
                if (cts != cancellation) return false;

                // The tick does not await this task, so refreshes can overlap.
                Task.Run(async () =>
                {
                   await operationalScreenView.currentDate();
                });
                return true;
            });
        }

        public void Stop()
        {
            // The old source is never cancelled. Swapping in a different, already-cancelled one is
            // what makes the running timer's reference check fail.
            CancellationTokenSource newCts = new CancellationTokenSource();
            newCts.Cancel();
            Interlocked.Exchange(ref cancellation, newCts);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Stopping here halts the refreshes once the page is hidden, including after a module
            // tap removes it.
            Stop();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Start();
            // The flag is set back to true because every module navigation clears it before
            // leaving.
            operationalScreenView.isEnabled = true;
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The tapped Frame's ClassId picks the module. An id with no matching case falls to
            // default and does nothing.
            string moduleName = (sender as Xamarin.Forms.Frame).ClassId;
            switch (moduleName)
            {
                case "Boom Gate":
                    operationalScreenView.isEnabled = false;
                    await Navigation.PushAsync(new BoomGateOverride(), true);
                    // The page is removed only after the push completes, so pressing back from the
                    // module does not return here.
                    Navigation.RemovePage(this);
                    break;
                case "Container Inquiry":
                    operationalScreenView.isEnabled = false;
                    await Navigation.PushAsync(new ContainerInquiry(), true);
                    Navigation.RemovePage(this);
                    break;
                case "Truck Status":
                    operationalScreenView.isEnabled = false;
                    await Navigation.PushAsync(new TruckStatus(), true);
                    Navigation.RemovePage(this);
                    break;
                case "Demurrage Inquiry":
                    operationalScreenView.isEnabled = false;
                    await Navigation.PushAsync(new SLEIRDOInquiry(), true);
                    Navigation.RemovePage(this);
                    break;
                case "Demurrage Validity":
                    // Only a stored "IsSLEIR" value of "1" opens the page. A missing or different
                    // value shows an alert and keeps this page.
                    if (await SecureStorage.GetAsync("IsSLEIR") != null && await SecureStorage.GetAsync("IsSLEIR") == "1")
                    {
                        operationalScreenView.isEnabled = false;
                        await Navigation.PushAsync(new SLEIRDO(), true);
                        Navigation.RemovePage(this);
                    }
                    else
                    {
                        operationalScreenView.ShowAlert("You are not authorized to use this Module!", "Demurrage Validity");
                    }
                    break;
                case "PreAdvise Container":
                    operationalScreenView.isEnabled = false;
                    await Navigation.PushAsync(new PreAdviseScreen(), true);
                    Navigation.RemovePage(this);
                    break;
                case "Broker Pre Entry Check":
                    operationalScreenView.isEnabled = false;
                    await Navigation.PushAsync(new BrokerPreEntry(), true);
                    Navigation.RemovePage(this);
                    break;
                case "Request For Services (RFS)":
                    operationalScreenView.isEnabled = false;
                    await Navigation.PushAsync(new RFSLoading(), true);
                    Navigation.RemovePage(this);
                    break;
                case "Empty Quota Board":
                    operationalScreenView.isEnabled = false;
                    await Navigation.PushAsync(new EmptyQuotaBoard(), true);
                    Navigation.RemovePage(this);
                    break;
                default:
                    break;
            }
        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            // Shows or hides the slide menu depending on its current state. A null action is
            // skipped.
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
