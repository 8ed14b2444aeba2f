/*
 * Code-behind for a page bound to a BrokerPreEntryView, which polls that view model's currentDate
 * on a repeating Device timer while the page is shown. Start and Stop coordinate through the
 * shared cancellation field: each timer tick keeps running only while the field still holds the
 * source its own Start created. OnAppearing starts polling and OnDisappearing stops it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelriVan.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelriVan.Views.Operations
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SendOverride : ContentPage
	{
		private BrokerPreEntryView brokerPreEntryView = new BrokerPreEntryView(2);

		private CancellationTokenSource cancellation;

		public SendOverride()
		{
			InitializeComponent();
			entryContainerNumber.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
			entryRemarks.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
			entrySecurityCode.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
			NavigationPage.SetHasBackButton(this, false);
			NavigationPage.SetHasNavigationBar(this, false);
			BindingContext = brokerPreEntryView;
		}

		public void Start()
		{
			var cts = new CancellationTokenSource();
			// Replacing the field makes any earlier timer's comparison fail on its next tick, so
			// calling Start again leaves only the newest timer running.
			Interlocked.Exchange(ref cancellation, cts);
			Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
			   {
				   if (cts != cancellation) return false;

				   // Each tick queues currentDate on the thread pool without awaiting it.
				   Task.Run(async () =>
					{
						await brokerPreEntryView.currentDate();
					});
				   // Returning true keeps the timer firing about every millisecond until Stop.
				   return true;
			   });
		}
		public void Stop()
		{
			var cancel = new CancellationTokenSource();
			// Only the reference swap matters for stopping the timer, because ticks compare
			// identity and never read the token.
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
			Start();
			brokerPreEntryView.isEnabled = true;
		}

		private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			await Navigation.PopModalAsync();
		}
	}
}
