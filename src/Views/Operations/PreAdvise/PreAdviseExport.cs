using System;
using System.Threading.Tasks;
using VelriVan.ViewModels;
using Xamarin.Forms;

namespace VelriVan.Views.Operations.PreAdvise
{
    /// <summary>
    /// The laden details form; InitializeComponent builds it in code and fills these entries.
    /// </summary>
    public partial class PreAdviseExport
    {
        Entry entryContainerNumber, entryContainerSize, entryMaxGrossWeight, entrySealNo,
            entryBookingReference, entryCommodity, entryDeclaredGrossWeight, entryDamageCode,
            entryShipper, entryPortOfDischarge, entryContainerOperator, entryBillableParty,
            entryContainerTareWeight, entryStowFactor, entryPlateNo, entryRemarks;

        public PreAdviseExport()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = preAdviseView;
        }

        PreAdviseView preAdviseView = new PreAdviseView();

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                Task.Run(async () => await preAdviseView.currentDate());
                return true;
            });
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
