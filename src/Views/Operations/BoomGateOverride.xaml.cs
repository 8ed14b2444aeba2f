/*
 * Shows a page that, while visible, keeps calling currentDate on its view model and lets the user
 * toggle a slide menu or pick a record to open an override screen. Appearing starts a timer loop
 * tied to the current cancellation source, and disappearing swaps in a new source so the loop ends
 * on its next tick. Picking a record stores two of its values in application properties, then
 * opens SendOverride modally.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SlideOverKit;
using VelriVan.Views.Others;
using System.Threading;
using System.Threading.Tasks;
using VelriVan.ViewModels;
using VelriVan.Models;

namespace VelriVan.Views.Operations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BoomGateOverride : ContentPage, IMenuContainerPage
    {
        private CancellationTokenSource cancellation;
        public BoomGateOverride()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = brokerPreEntryView;
            SlideMenu = new MenuPage(this);
        }

        public SlideMenuView SlideMenu { get; set; }
        public Action ShowMenuAction { get; set; }
        public Action HideMenuAction { get; set; }
        /// <summary>
        /// Field initializers run before the constructor body, so this instance already exists when
        /// it becomes the BindingContext.
        /// </summary>
        BrokerPreEntryView brokerPreEntryView = new BrokerPreEntryView(1);

        public void Start()
        {
            var c = new CancellationTokenSource();
            // Replacing the shared field makes any earlier timer loop see a different source and
            // stop.
            Interlocked.Exchange(ref cancellation, c);

            // The callback runs about every millisecond and queues currentDate on the thread pool
            // without awaiting it, so calls can overlap.
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // Returning false ends Device.StartTimer's repetition.
                if (c != cancellation) return false;

                Task.Run(async () =>
                {
                    await brokerPreEntryView.currentDate();
                });

                return true;
            });
        }

        public void Stop()
        {
            // The timer only compares references, so swapping the field is what stops the loop.
            var c = new CancellationTokenSource();
            c.Cancel();
            Interlocked.Exchange(ref cancellation, c);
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
            this.brokerPreEntryView.isEnabled = true;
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

		private async void CollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
            // A selection that is empty or not a ContainerRecord is ignored.
            if ((e.CurrentSelection.FirstOrDefault() as ContainerRecord) == null) return;

			Application.Current.Properties["BoothName"] = (e.CurrentSelection.FirstOrDefault() as ContainerRecord).ColumnValue;
			Application.Current.Properties["IPAddress"] = (e.CurrentSelection.FirstOrDefault() as ContainerRecord).DataValue;

			await Navigation.PushModalAsync(new SendOverride(), true);
		}
	}
}
