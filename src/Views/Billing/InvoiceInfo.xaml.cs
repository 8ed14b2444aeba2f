/*
 * Keeps refreshing the bound InvoiceInfoView's date while the page is visible and closes the modal
 * page on tap. OnAppearing starts a repeating device timer, and OnDisappearing ends it by swapping
 * the shared cancellation field.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelriVan.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelriVan.Views.Billing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InvoiceInfo : ContentPage
    {
        CancellationTokenSource cancellation;
        InvoiceInfoView invoiceInfoView = new InvoiceInfoView();
        public InvoiceInfo()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = invoiceInfoView;
        }

        public void Start()
        {
            var localCancellation = new CancellationTokenSource();
            // Replacing the field marks every earlier timer loop as stale, because each loop keeps
            // running only while its captured source is the current one.
            Interlocked.Exchange(ref cancellation, localCancellation);
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // Returning false ends this timer; only reference identity is compared, not the
                // cancelled flag.
                if (localCancellation != cancellation) return false;

                // Each tick queues currentDate without awaiting it, so calls can overlap.
                Task.Run(async () =>
                {
                    await invoiceInfoView.currentDate();
                });
                return true;
            });
        }

        public void Stop()
        {
            var localCancellation = new CancellationTokenSource();
            localCancellation.Cancel();
            // Storing any new instance halts the loop.
            Interlocked.Exchange(ref cancellation, localCancellation);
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
            invoiceInfoView.isEnabled = true;
        }

        async void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            Application.Current.Properties.Remove("InvoiceHeader");
            await Navigation.PopModalAsync();
        }

    }
}
