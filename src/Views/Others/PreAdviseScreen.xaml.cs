/*
 * Shows a screen bound to a PreAdviseScreenView and calls its currentDate on a background task
 * every millisecond while the page is visible. OnAppearing starts the timer and OnDisappearing
 * stops it by swapping the shared cancellation field, which each timer callback compares against
 * the source it captured. Tapping a frame pushes another page and removes this one from the stack,
 * and a separate tap toggles the slide menu.
 */
using System;
using VelriVan.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SlideOverKit;
using VelriVan.Views.Operations.PreAdvise;
using System.Threading;
using System.Threading.Tasks;

namespace VelriVan.Views.Others
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    
    public partial class PreAdviseScreen : ContentPage, IMenuContainerPage
    {
        VelriVan.ViewModels.PreAdviseScreenView preAdviseScreenView = new PreAdviseScreenView();

        private CancellationTokenSource cancellation;



        public PreAdviseScreen()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = preAdviseScreenView;
            SlideMenu = new MenuPage(this);
        }

        public SlideMenuView SlideMenu { get; set; }

        public Action ShowMenuAction { get; set; }

        public Action HideMenuAction { get; set; }

        public void Start()
        {
            var cts = new CancellationTokenSource();
            Interlocked.Exchange(ref cancellation, cts);
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                // This checks identity, not the cancel flag: once Start or Stop swaps the field,
                // returning false ends this timer, so only the newest Start keeps polling.
                if (cts != cancellation) return false;

                // The call runs off the UI thread and is not awaited, so calls can overlap if one
                // takes longer than the timer interval.
                Task.Run(async () =>
                {
                    await preAdviseScreenView.currentDate();
                });
                return true;
            });
        }

        public void Stop()
        {
            var localCancellation = new CancellationTokenSource();
            localCancellation.Cancel();
            // A fresh source is stored so that the running timer's captured source no longer
            // matches.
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
            
            // The tap handlers set this to false before navigating, and it is turned back on each
            // time the page shows.
            preAdviseScreenView.isEnabled = true;
        }

        async private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {

            var moduleName = (sender as Frame).ClassId;
            // The tapped Frame's ClassId picks the destination page, and any other value does
            // nothing.
            switch (moduleName)
            {
                case "Recirculation":
                    preAdviseScreenView.isEnabled = false;
                    await Navigation.PushAsync(new PreAdviseEmpty());
                    // Removing this page after the push keeps it off the back stack.
                    Navigation.RemovePage(this);
                    break;
                case "Export":
                    preAdviseScreenView.isEnabled = false;
                    await Navigation.PushAsync(new PreAdviseRegistry());
                    Navigation.RemovePage(this);
                    break;
                default:
                    break;
            }      
        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            // Either action is skipped if it was never assigned.
            if (SlideMenu.IsShown)
            {
                HideMenuAction?.Invoke();
            }
            else
            {
                ShowMenuAction?.Invoke();
            }
        }
    }
}
