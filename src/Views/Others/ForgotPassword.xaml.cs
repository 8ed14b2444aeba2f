using VelriVan.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelriVan.Views.Others
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPassword : ContentPage
    {
        OthersView othersView = new OthersView();

        public ForgotPassword()
        {
            InitializeComponent();

            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = othersView;
        }

        
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                Task.Run(async () => await othersView.currentDate());
                return true;
            });
            othersView.isEnabled = true;
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Disable the Send button first so a send cannot start while leaving; OnAppearing
            // re-enables it.
            othersView.isEnabled = false;
            await Navigation.PushAsync(new LogInPage());

            // Remove this page only after the login page is pushed, so the stack never goes empty
            // and Back cannot return here.
            Navigation.RemovePage(this);
        }
    }
}
