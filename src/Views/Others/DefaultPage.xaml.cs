/*
 * Builds a full-screen menu that slides up from the bottom and, when one of its items is tapped,
 * moves the app to another screen. Each handler creates the target page and pushes it with
 * animation. On iOS it then makes that page the root of a new NavigationPage set as the
 * application's main page. Finally it removes an earlier page from the stack. The constructor
 * takes the page hosting the menu, which the first two handlers remove.
 */
using Acr.UserDialogs;
using VelriVan.ViewModels;
using SlideOverKit;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using VelriVan.Views.Operations;

namespace VelriVan.Views.Others
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DefaultPage : SlideMenuView
    {
        /// <summary>
        /// The host page given to the constructor, which the first two tap handlers remove from the
        /// stack once the new page is pushed.
        /// </summary>
        public Page page { get; set; }

        BaseView baseView = new BaseView();

        public DefaultPage(Page _page)
        {
            InitializeComponent();

            HeightRequest = 250;
            IsFullScreen = true;
            MenuOrientations = MenuOrientation.BottomToTop;
            BackgroundColor = Color.White;
            BackgroundViewColor = Color.Transparent;
            // The height is 250 elsewhere and 300 (250 + 50) on Android.
            if (Device.RuntimePlatform == Device.Android) HeightRequest += 50;

            page = _page;
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var pge = new MainPage();
            await Navigation.PushAsync(pge, true);

            // On iOS the pushed page is also made the root of a fresh navigation stack set as the
            // main page.
            if (Device.RuntimePlatform == Device.iOS)
                Application.Current.MainPage = new NavigationPage(pge);
            // Removing the host page after the push means going back does not return to it.
            Navigation.RemovePage(page);
        }

        private async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            var pge = new ContainerInquiry();
            await Navigation.PushAsync(pge, true);

            if (Device.RuntimePlatform == Device.iOS)
                Application.Current.MainPage = new NavigationPage(pge);
            Navigation.RemovePage(page);
        }

        private async void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            var pge = new BrokerPreEntry();
            await Navigation.PushAsync(pge, true);

            if (Device.RuntimePlatform == Device.iOS)
                Application.Current.MainPage = new NavigationPage(pge);
            // This handler removes the menu's Parent cast to Page rather than the stored host
            // page; the cast gives null when the parent is not a Page.
            Navigation.RemovePage(Parent as Page);
        }

        private async void TapGestureRecognizer_Tapped_3(object sender, EventArgs e)
        {
            var pge = new EmptyQuotaBoard();
            await Navigation.PushAsync(pge, true);

            if (Device.RuntimePlatform == Device.iOS)
                Application.Current.MainPage = new NavigationPage(pge);
            Navigation.RemovePage(Parent as Page);
        }

        private async void TapGestureRecognizer_Tapped_4(object sender, EventArgs e)
        {
            var pge = new VesselSchedule();
            await Navigation.PushAsync(pge, true);

            if (Device.RuntimePlatform == Device.iOS)
                Application.Current.MainPage = new NavigationPage(pge);
            Navigation.RemovePage(Parent as Page);
        }

        private async void TapGestureRecognizer_Tapped_5(object sender, EventArgs e)
        {
            var pge = new LogInPage();
            await Navigation.PushAsync(pge, true);

            if (Device.RuntimePlatform == Device.iOS)
                Application.Current.MainPage = new NavigationPage(pge);
            Navigation.RemovePage(Parent as Page);
        }
    }
}
