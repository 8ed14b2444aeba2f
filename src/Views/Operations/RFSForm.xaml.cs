/*
 * Drives a service-request form page. The constructor makes an RFSView the binding context and
 * gives it the page's navigation, and a tap toggles a slide-out menu. While the page is visible, a
 * device timer keeps asking the view model to refresh the current date on a background task.
 * Leaving the page ends that timer and clears the shared CustomerName and ServiceList properties.
 * Two switches hold the location choice, stored in secure storage as "1" or "2" and restored on
 * appearing. Another tap opens a modal service list: the details collection is shared through
 * application properties, and the edited collection comes back through a callback.
 */
using VelriVan.Models;
using VelriVan.Views.Others;
using SlideOverKit;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using VelriVan.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using System.Threading;
using System.Collections.Generic;
using Xamarin.Essentials;



#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
namespace VelriVan.Views.Operations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RFSForm : ContentPage, IMenuContainerPage
    {
        /// <summary>
        /// Created once per page instance, so its header and details persist across repeated appear
        /// and disappear cycles.
        /// </summary>
        private RFSView rfsView = new RFSView();
        public RFSForm()
        {
            InitializeComponent();
            entryCustomerName.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence);
            entryContainerNumber.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence);

            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            rfsView.iNavigation = Navigation;
            BindingContext = rfsView;
            SlideMenu = new MenuPage(this);

        }

        public SlideOverKit.SlideMenuView SlideMenu { get; set; }
        public Action ShowMenuAction { get; set; }
        public Action HideMenuAction { get; set; }

        /// <summary>
        /// Marks the current timer run. Start and Stop both replace it, and a timer callback ends
        /// itself once its own source is no longer the stored one.
        /// </summary>
        private CancellationTokenSource cancellation;

        public void Start()
        {
            var cancellationSource = new CancellationTokenSource();
            Interlocked.Exchange(ref cancellation, cancellationSource);
            // Returning true keeps the timer firing every millisecond. Each tick queues
            // currentDate on the thread pool without waiting for earlier ticks to finish.
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // Returning false unregisters the timer once Stop or a later Start has swapped in
                // a different source.
                if (cancellationSource != cancellation) return false;

                _ = Task.Run(async () =>
                {
                    await this.rfsView.currentDate();
                });

                return true;
            });
        }

        public void Stop()
        {
            var cancellationSource = new CancellationTokenSource();
            cancellationSource.Cancel();
            // The loop ends because the callback compares references, not because of cancellation.
            // Storing any new source is what stops the running timer.
            Interlocked.Exchange(ref this.cancellation, cancellationSource);
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            this.Start();
            rfsView.isEnabled = true;
            // A stored value other than "1" or "2" leaves both switches as they are.
            if (await SecureStorage.GetAsync("Location") != null)
            {
                switch (await SecureStorage.GetAsync("Location"))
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
            // OnDisappearing removes this key, so the entry is refilled only if something sets
            // CustomerName again before the next visit.
            if (Application.Current.Properties.ContainsKey("CustomerName")) entryCustomerName.Text = Application.Current.Properties["CustomerName"] as string;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Application.Current.Properties.Remove("CustomerName");
            Application.Current.Properties.Remove("ServiceList");
            Stop();
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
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

        private async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            // These three checks reject a missing header, a null registry number, or a blank one;
            // for example, "  " trims to "".
            if (rfsView.rfsHeader == null)
            {
                rfsView.ShowAlert("Please input Container Number first!","Add Service Request");
                return;
            }
            if (rfsView.rfsHeader.registryNumber == null)
            {
                rfsView.ShowAlert("Please input Container Number first!", "Add Service Request");
                return;
            }
            if (rfsView.rfsHeader.registryNumber.Trim() == "")
            {
                rfsView.ShowAlert("Please input Container Number first!", "Add Service Request");
                return;
            }
            // Creating an empty collection first means the service list finds a non-null
            // collection under ServiceReference.
            if (rfsView.rfsHeader.rfsDetails == null) rfsView.rfsHeader.rfsDetails = new ObservableCollection<RFSDetails>();
            Application.Current.Properties["ServiceReference"] = rfsView.rfsHeader.rfsDetails;
            RFSServiceList rfsServiceList = new RFSServiceList();
            rfsServiceList.CallbackEvent += (sender1, e1) =>
            {
                // A null argument leaves the existing details unchanged. Otherwise the argument
                // replaces them, and the as cast gives null if the argument is not an
                // ObservableCollection<RFSDetails>.
                if (e1 != null)
                {
                    rfsView.rfsHeader.rfsDetails = e1 as ObservableCollection<RFSDetails>;
                    if (Application.Current.Properties.ContainsKey("CustomerName")) entryCustomerName.Text = Application.Current.Properties["CustomerName"] as string;
                }
            };
            await Navigation.PushModalAsync(rfsServiceList, true);
        }

        private async void SwitchManila_Toggled(object sender, ToggledEventArgs e)
        {
            if (e.Value)
            {
                await SecureStorage.SetAsync("Location", "1");
                // Turning one switch on turns the other off. Turning a switch off saves nothing,
                // so the stored location keeps its last value.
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
