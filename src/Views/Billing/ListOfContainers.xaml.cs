/*
 * Page bound to a ContainerListView that repeatedly refreshes the view model's currentDate while
 * the page is shown. OnAppearing starts a device timer and loads items, and OnDisappearing stops
 * the timer. Start and Stop share the cancellation field: each timer callback compares its own
 * source with the field and ends once they differ.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using VelriVan.Views.Billing;
using VelriVan.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelriVan.Views.Billing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListOfContainers : ContentPage
    {
        /// <summary>
        /// Only this field's reference identity matters to the timer; its token is never read here.
        /// </summary>
        CancellationTokenSource cancellation;
        ContainerListView containerListView = new ContainerListView();

        public ListOfContainers()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = containerListView;
        }

        public void Start()
        {
            var cts = new CancellationTokenSource();
            // Swapping in a new source makes any earlier timer see a mismatch on its next tick and
            // end.
            Interlocked.Exchange(ref cancellation, cts);
            // Returning true keeps the timer repeating until Stop or another Start replaces the
            // source; each 1 ms tick queues another currentDate task, so ticks can overlap.
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                if (cts != cancellation) return false;

                Task.Run(async () =>
                {
                    await containerListView.currentDate();
                });
                return true;
            });
        }

        public void Stop()
        {
            // A fresh source is swapped in rather than the current one cancelled, since the
            // running timer stops only when the field no longer matches its own source.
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
            containerListView.ExecuteLoadItemsCommand();
            containerListView.isEnabled = true;
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Closes this page by popping it off the modal stack.
            await Navigation.PopModalAsync();
        }
    }
}
