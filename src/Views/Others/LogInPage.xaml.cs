/*
 * Runs the login screen, with SecureStorage keys as the state its handlers share. Each time the
 * page appears it starts a repeating timer that refreshes the date in the view model, removes
 * "IsLogIn" and restores the saved credentials and location. Each time it disappears it stops that
 * timer. A successful credential check saves the user name and password, then replaces this page
 * with MainScreen. Other taps replace the page with MainPage or ForgotPassword, and the switches
 * and the remember label write the "Location" and "RememberMe" keys that CheckSettings reads.
 */
using VelriVan.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelriVan.Views.Others
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogInPage : ContentPage
    {
        readonly LogInPageView logInPageView = new LogInPageView();

        public LogInPage()
        {
            InitializeComponent();
            Xamarin.Forms.NavigationPage.SetHasBackButton(this, false);
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = logInPageView;
        }

        async Task CheckSettings()
        {
            // Remember-me is on whenever the key exists, whatever its value; the label then takes
            // the same colour that the remember tap handler sets when turning it on.
            if (await SecureStorage.GetAsync("RememberMe") != null)
            {
                labelRemember.TextColor = Color.FromHex("#b71c1c");
                logInPageView.userName = await SecureStorage.GetAsync("UserName");
                logInPageView.passWord = await SecureStorage.GetAsync("Password");
            }
            
            // A missing location and a stored "0" both become "1", so after this the switches'
            // values "1" and "2" are the ones normally present.
            if(await SecureStorage.GetAsync("Location") == null)
                await SecureStorage.SetAsync("Location", "1"); //Manila

            if (await SecureStorage.GetAsync("Location") == "0")
                await SecureStorage.SetAsync("Location", "1");
        }

        /// <summary>
        /// Holds the source of the current timer; Start and Stop each swap in a new instance, which
        /// is how an older timer learns it must end.
        /// </summary>
        CancellationTokenSource cancellation;
        public void Start()
        {
            var ctsToken = new CancellationTokenSource();
            Interlocked.Exchange(ref cancellation, ctsToken);
            // The timer ticks about every millisecond, and each tick queues currentDate on the
            // thread pool without awaiting it, so calls may overlap.
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // Returning false ends this timer once a later Start or Stop has replaced the
                // field, for example on the first tick after Stop.
                if (ctsToken != cancellation) return false;

                Task.Run(async () => {
                    await logInPageView.currentDate();
                });

                return true;
            });
        }

        public void Stop()
        {
            // Only the changed reference stops the timer, because the callback compares identities
            // and never reads a token.
            var source = new CancellationTokenSource();
            source.Cancel();
            Interlocked.Exchange(ref cancellation, source);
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
            logInPageView.isEnabled = true;
            SecureStorage.Remove("IsLogIn");
            await CheckSettings();
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if(await logInPageView.ExecuteSearchItemsCommand())
            {
                await SecureStorage.SetAsync("UserName", logInPageView.userName);
                await SecureStorage.SetAsync("Password", logInPageView.passWord);

                // Both branches together keep RememberMe only when its value is "1" and remove it
                // otherwise.
                if (await SecureStorage.GetAsync("RememberMe") == null)
                {
                    SecureStorage.Remove("RememberMe");
                }
                else
                {
                    if (await SecureStorage.GetAsync("RememberMe") != "1")
                    {
                        SecureStorage.Remove("RememberMe");
                    }
                }

                // The page is removed after the push, so back navigation cannot return to the
                // login screen.
                logInPageView.isEnabled = false;
                await Navigation.PushAsync(new MainScreen(), true);
                Navigation.RemovePage(this);
            }
            else
            {
                logInPageView.ShowAlert("Invalid account, please check you're entries!", "Log In");
            }  
        }

        private async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            logInPageView.isEnabled = false;
            await Navigation.PushAsync(new MainPage(), true);
            Navigation.RemovePage(this);
        }

        async void SwitchManila_Toggled(object sender, ToggledEventArgs e)
        {
            // Turning one switch on turns the other off, and the other switch's handler then does
            // nothing because its value is false.
            if(e.Value)
            {
                await SecureStorage.SetAsync("Location", "1");
                switchBatangas.IsToggled = false;
            }
        }

        async void SwitchBatangas_Toggled(object sender, ToggledEventArgs e)
        {
            if (e.Value)
            {
                await SecureStorage.SetAsync("Location", "2");
                switchManila.IsToggled = false;
            }
        }

        async void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            // Each tap toggles whether the key exists and sets the matching label colour.
            if(await SecureStorage.GetAsync("RememberMe") != null)
            {
                (sender as Label).TextColor = Color.FromHex("#004D40");
                SecureStorage.Remove("RememberMe");
            }
            else
            {
                (sender as Label).TextColor = Color.FromHex("#b71c1c");
                await SecureStorage.SetAsync("RememberMe", "1");
            }
            
        }

        async void TapGestureRecognizer_Tapped_3(object sender, EventArgs e)
        {
            logInPageView.isEnabled = false;
            await Navigation.PushAsync(new ForgotPassword(), true);
            Navigation.RemovePage(this);
        }
    }
}
