/*
 * Slide-over menu panel that opens from the right edge of a host page and moves the user to
 * another screen when an item is tapped. Each navigation handler pushes a new screen and, on iOS,
 * makes that screen the root of a fresh NavigationPage. It then removes the host page passed to
 * the constructor. The log-out handler asks for confirmation first, then clears the login flag and
 * any saved credentials that are not remembered before showing the login page.
 */
using VelriVan.Models;
using VelriVan.ViewModels;
using VelriVan.Views.Operations;
using SlideOverKit;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelriVan.Views.Others
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : SlideMenuView
    {
        /// <summary>
        /// Host page that opened this menu; every handler removes it after navigating away.
        /// </summary>
        public Page page { get; set; }
        /// <summary>
        /// Used only to show the log-out confirmation dialog.
        /// </summary>
        BaseView baseView = new BaseView();
        public MenuPage(Page _page)
        {
            InitializeComponent();
            // Base height of 250; Android adds 50 below, giving 300.
            HeightRequest = 250;
            IsFullScreen = true;
            // Combined with full-screen mode, the panel slides in from the right edge.
            MenuOrientations = MenuOrientation.RightToLeft;
            BackgroundColor = Color.White;
            BackgroundViewColor = Color.Transparent;
            if (Device.RuntimePlatform == Device.Android)
            {

                this.HeightRequest = this.HeightRequest + 50;

            }
            page = _page;
        }

        private async void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            MainScreen mainScreen = new MainScreen();
            // The push is awaited so the host page is removed only after the new screen is on the
            // stack.
            await Navigation.PushAsync(mainScreen, true);
            if(Device.RuntimePlatform == Device.iOS)
                Application.Current.MainPage = new NavigationPage(mainScreen);
            Navigation.RemovePage(page);
        }

        private async void TapGestureRecognizer_Tapped_1(object sender, System.EventArgs e)
        {
            VesselSchedule vesselSchedule = new VesselSchedule();
            // Same push, iOS root reset and host removal as the main screen handler.
            await Navigation.PushAsync(vesselSchedule, true);
            if (Device.RuntimePlatform == Device.iOS)
                Application.Current.MainPage = new NavigationPage(vesselSchedule);
            Navigation.RemovePage(page);
        }

        private async void TapGestureRecognizer_Tapped_2(object sender, System.EventArgs e)
        {
            OperationalScreen operationalScreen = new OperationalScreen();
            // Same navigation pattern as the other menu items.
            await Navigation.PushAsync(operationalScreen, true);
            if (Device.RuntimePlatform == Device.iOS)
                Application.Current.MainPage = new NavigationPage(operationalScreen);
            Navigation.RemovePage(page);
        }

        private async void TapGestureRecognizer_Tapped_3(object sender, System.EventArgs e)
        {
            ManifestInquiryScreen manifestInquiryScreen = new ManifestInquiryScreen();
            // Same navigation pattern as the other menu items.
            await Navigation.PushAsync(manifestInquiryScreen, true);
            if (Device.RuntimePlatform == Device.iOS)
                Application.Current.MainPage = new NavigationPage(manifestInquiryScreen);
            Navigation.RemovePage(page);
        }

        private async void TapGestureRecognizer_Tapped_4(object sender, System.EventArgs e)
        {
            TabsInquiryScreen tabsInquiryScreen = new TabsInquiryScreen();
            // Same navigation pattern as the other menu items.
            await Navigation.PushAsync(tabsInquiryScreen, true);
            if (Device.RuntimePlatform == Device.iOS)
                Application.Current.MainPage = new NavigationPage(tabsInquiryScreen);
            Navigation.RemovePage(page);
        }

        private async void TapGestureRecognizer_Tapped_5(object sender, System.EventArgs e)
        {
            bool confirmValue = await baseView.ConfirmMessage("Are you sure you want to Log Out?", "Log Out");
            // Declining the dialog leaves storage and navigation unchanged.
            if (confirmValue)
            {
                SecureStorage.Remove("IsLogIn");
                // A missing RememberMe entry means nothing is remembered, so the stored
                // credentials are cleared.
                if (await SecureStorage.GetAsync("RememberMe") == null)
                {
                    SecureStorage.Remove("UserName");
                    SecureStorage.Remove("Password");
                    SecureStorage.Remove("RememberMe");
                }
                else
                {
                    // Any stored value other than "1", for example "0", also clears them; "1"
                    // keeps UserName, Password and RememberMe.
                    if (await SecureStorage.GetAsync("RememberMe") != "1")
                    {
                        SecureStorage.Remove("UserName");
                        SecureStorage.Remove("Password");
                        SecureStorage.Remove("RememberMe");
                    }
                }

                LogInPage logInPage = new LogInPage();
                // The login page uses the same push, iOS reset and host removal as the menu items.
                await Navigation.PushAsync(logInPage, true);
                if (Device.RuntimePlatform == Device.iOS)
                    Application.Current.MainPage = new NavigationPage(logInPage);
                Navigation.RemovePage(page);
            }
        }
    }
}
