/*
 * Shows a vessel schedule bound to a VesselScheduleView and picks a slide-out menu from a stored
 * login flag. While visible, it calls the view model's currentDate over and over on a timer.
 * OnAppearing starts the timer and restores two location switches from the stored "Location"
 * value. OnDisappearing stops the timer. The switch handlers keep the two switches exclusive.
 * Picking a VesselHeader opens a particulars page modally.
 */
using SlideOverKit;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace VelriVan.Views.Operations
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class VesselSchedule : ContentPage, IMenuContainerPage
	{
		/// <summary>
		/// Only the identity of this source matters: each timer compares the source it captured
		/// with this field, and no token here is ever checked.
		/// </summary>
		CancellationTokenSource cancellation;

		ViewModels.VesselScheduleView vesselScheduleView = new ViewModels.VesselScheduleView();

		public VesselSchedule()
		{
			InitializeComponent();
			NavigationPage.SetHasBackButton(this, false);
			NavigationPage.SetHasNavigationBar(this, false);
			this.BindingContext = vesselScheduleView;

			// CheckLogIn is async void, so the constructor returns before SlideMenu is set; a tap
			// that comes earlier sees null and is ignored.
			CheckLogIn();

		}

		/// <summary>
		/// MenuPage is chosen only when "IsLogIn" is exactly "1"; a missing key or any other value
		/// gives DefaultPage.
		/// </summary>
		async void CheckLogIn()
		{
            
            if (await Xamarin.Essentials.SecureStorage.GetAsync("IsLogIn") == null)
                SlideMenu = new Others.DefaultPage(this);
            else
            {
                if (await Xamarin.Essentials.SecureStorage.GetAsync("IsLogIn") != "1")
                    SlideMenu = new Others.DefaultPage(this);
                else
                    SlideMenu = new Others.MenuPage(this);
            }
		}

		public SlideMenuView SlideMenu { get; set; }
		public Action ShowMenuAction { get; set; }
		public Action HideMenuAction { get; set; }

		public void Start()
		{
			var cts = new CancellationTokenSource();
			Interlocked.Exchange(ref cancellation, cts);
			// Every tick queues currentDate on the thread pool without waiting, so calls can
			// overlap. Each call OnAppearing makes ends the timer the call before started.
			Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
			{
				// Each timer holds the source from its own Start call, so any later Start or Stop
				// that replaces the field makes it return false and end.
				if (cts != cancellation) return false;

				Task.Run(async () =>
				{
					await vesselScheduleView.currentDate();
				});
				return true;
			});
		}

		public void Stop()
		{
			// Swaps in an already-cancelled source, so the timer Start began returns false on its
			// next tick.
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
			vesselScheduleView.isEnabled = true;

            // Both a missing value and "0" become "1", so on a first visit the Manila switch is
            // on.
            if(await Xamarin.Essentials.SecureStorage.GetAsync("Location") == null)
                await Xamarin.Essentials.SecureStorage.SetAsync("Location", "1");
            if (await Xamarin.Essentials.SecureStorage.GetAsync("Location") == "0")
                await Xamarin.Essentials.SecureStorage.SetAsync("Location", "1");

            if (await Xamarin.Essentials.SecureStorage.GetAsync("Location") != null)
            {
                // Values other than "1" or "2" leave both switches as they are.
                switch (await Xamarin.Essentials.SecureStorage.GetAsync("Location"))
                {
                    case "1":
                        // Changing IsToggled raises the Toggled handlers below, which write
                        // "Location" again and clear the other switch.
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

		void TapGestureRecognizer_Tapped(Object sender, EventArgs e)
		{
			if (SlideMenu == null) return;
			if (SlideMenu.IsShown)
				HideMenuAction?.Invoke();
			else
				ShowMenuAction?.Invoke();
		}

		async void CollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// An empty selection or an item that is not a VesselHeader does nothing.
			if (!(e.CurrentSelection.FirstOrDefault() is Models.VesselHeader))
				return;
			// The chosen header is handed over through Application.Current.Properties under
			// "VesselDetails", not as a constructor argument.
			Application.Current.Properties["VesselDetails"] = e.CurrentSelection.FirstOrDefault() as Models.VesselHeader;
			await Navigation.PushModalAsync(new VesselParticulars(), true);
		}

		private async void SwitchManila_Toggled(object sender, ToggledEventArgs e)
		{
			// Only switching on acts; switching the active one off leaves both switches off and
			// "Location" unchanged.
			if (e.Value == true)
			{
                await Xamarin.Essentials.SecureStorage.SetAsync("Location", "1");
                switchBatangas.IsToggled = false;
			}
		}

		private async void SwitchBatangas_Toggled(object sender, ToggledEventArgs e)
		{
			if (e.Value == true)
			{
                await Xamarin.Essentials.SecureStorage.SetAsync("Location", "2");
                switchManila.IsToggled = false;
			}
		}
	}
}
