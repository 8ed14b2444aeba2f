/*
 * A customer-picker page bound to an RFSList: while visible it keeps refreshing the model's
 * current date on a timer and runs the customer search. Selecting a row stores that customer's
 * code in the model. When the page disappears, it hands the selected code to CallbackEvent
 * subscribers and stops the timer.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelriVan.Models;
using VelriVan.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelriVan.Views.Operations
{
    public partial class RFSCustomerList : ContentPage
    {
        /// <summary>
        /// Start and Stop both swap this field; a timer runs only while the source it captured is
        /// still the current one.
        /// </summary>
        private CancellationTokenSource cancellation;
        RFSList rfsList = new RFSList();
        public event EventHandler<object> CallbackEvent;
        public RFSCustomerList()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            this.BindingContext = rfsList;
        }
        protected override void OnDisappearing()
        {
            // Raised before Stop, so subscribers receive the code set by a selection, or whatever
            // customerCode already held if nothing was picked.
            CallbackEvent?.Invoke(this, rfsList.customerCode);
            Stop();
        }
        public void Start()
        {
            var cts = new CancellationTokenSource();
            Interlocked.Exchange(ref cancellation, cts);
            // Repeats every millisecond until Stop or another Start replaces the source; each tick
            // queues another currentDate call on the thread pool.
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // Returning false ends the Device timer once Stop or a later Start has replaced
                // the field.
                if (cts != cancellation) return false;

                Task.Run(async () => await rfsList.currentDate());
                return true;
            });
        }

        public void Stop()
        {
            // Stop installs a new, already-cancelled source rather than cancelling the old one;
            // the mismatch is what halts the running timer at its next tick.
            var cts = new CancellationTokenSource();
            cts.Cancel();

            Interlocked.Exchange(ref cancellation, cts);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Start();
            rfsList.isEnabled = true;
            if (rfsList.SearchCustomerCommand.CanExecute(null))
                rfsList.SearchCustomerCommand.Execute(null);
        }
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private void CollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.CurrentSelection.FirstOrDefault() as CustomerData == null)
            {
                return;
            }
            CustomerData customerdata = e.CurrentSelection.FirstOrDefault() as CustomerData;

            if (customerdata != null)
            {
                rfsList.customerCode = customerdata.customerCode;
                entryCustomer.Text = customerdata.customerName;
                // Stored app-wide, so the name remains readable after this page closes.
                Application.Current.Properties["CustomerName"] = entryCustomer.Text;
            }
        }
    }
}
