/*
 * Serves as the start page, whose handlers each open one other page. It binds to a MainPageView
 * and clears its isEnabled flag before each navigation; OnAppearing sets it back to true. Each
 * navigation pushes the new page first and only then removes this page, so the new page replaces
 * it on the stack. Each time the page appears it also removes the stored IsLogIn entry and clears
 * any saved login unless RememberMe is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelriVan
{
    [DesignTimeVisible(true)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// One view model instance serves as the binding context for the life of the page.
        /// </summary>
        private ViewModels.MainPageView mainPageView = new ViewModels.MainPageView();

        public MainPage()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            this.BindingContext = mainPageView;
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            mainPageView.isEnabled = true;
            // IsLogIn is removed every time the page appears.
            SecureStorage.Remove("IsLogIn");

            // The two branches together keep UserName and Password only when RememberMe is exactly
            // "1". A missing value or "0" clears all three keys.
            if (await SecureStorage.GetAsync("RememberMe") == null)
            {
                SecureStorage.Remove("UserName");
                SecureStorage.Remove("Password");
                SecureStorage.Remove("RememberMe");
            } else if (await SecureStorage.GetAsync("RememberMe") != "1")
            {
                SecureStorage.Remove("UserName");
                SecureStorage.Remove("Password");
                SecureStorage.Remove("RememberMe");
            }
        }

        #region Private Method
        async void ButtonLogIn_Clicked(object sender, EventArgs e)
        {
            mainPageView.isEnabled = false;
            await Navigation.PushAsync(new Views.Others.LogInPage(), true);
            // The new page is pushed first, so this page is removed only after the push completes.
            Navigation.RemovePage(this);
        }
        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // ClassId on the tapped Frame picks the target page. A ClassId that matches no case
            // navigates nowhere and leaves isEnabled unchanged.
            string moduleName = (sender as Frame).ClassId;
            switch (moduleName)
            {
                case "Container Inquiry":
                    mainPageView.isEnabled = false;
                    await Navigation.PushAsync(new Views.Operations.ContainerInquiry(), true);
                    Navigation.RemovePage(this);
                    break;
                case "Vessel Schedule":
                    mainPageView.isEnabled = false;
                    await Navigation.PushAsync(new Views.Operations.VesselSchedule(), true);
                    Navigation.RemovePage(this);
                    break;
                case "Empty Quota Board":
                    mainPageView.isEnabled = false;
                    await Navigation.PushAsync(new Views.Operations.EmptyQuotaBoard(), true);
                    Navigation.RemovePage(this);
                    break;
                case "Broker Pre Entry Check":
                    mainPageView.isEnabled = false;
                    await Navigation.PushAsync(new Views.Operations.BrokerPreEntry(), true);
                    Navigation.RemovePage(this);
                    break;
            }
        }
        async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            mainPageView.isEnabled = false;
            await Navigation.PushAsync(new Views.Others.AboutUs(), true);
            Navigation.RemovePage(this);
        }
        async void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            mainPageView.isEnabled = false;
            await Navigation.PushAsync(new Views.Others.ContactUs(), true);
            Navigation.RemovePage(this);
        }
        #endregion
    }
}
