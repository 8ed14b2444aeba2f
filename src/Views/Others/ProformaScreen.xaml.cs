/*
 * Runs a Xamarin.Forms page where the user picks one of three proforma modules and opens or closes
 * a slide-over menu. While the page is visible, a device timer keeps asking the view model to
 * refresh its current date. Appearing starts this loop, and disappearing stops it by swapping the
 * shared token source. Tapping a module frame disables the view model, pushes the matching page
 * and removes this one from the navigation stack.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelriVan.Views.Billing;
using SlideOverKit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VelriVan.ViewModels;

namespace VelriVan.Views.Others
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProformaScreen : ContentPage , IMenuContainerPage
    {

        /// <summary>
        /// Holds the token source of the live timer loop. Each loop compares its own source with
        /// this field and ends once another source has replaced it.
        /// </summary>
        CancellationTokenSource cancellation;
        ProformaScreenView proformaScreenView = new ProformaScreenView();
        public ProformaScreen()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = proformaScreenView;
            SlideMenu = new MenuPage(this);
        }

        public SlideMenuView SlideMenu { get; set; }

        public Action ShowMenuAction { get; set; }

        public Action HideMenuAction { get; set; }

        public void Start()
        {
            CancellationTokenSource source = new CancellationTokenSource();
            Interlocked.Exchange(ref cancellation, source);
            // Fires every millisecond; returning true keeps the timer running and false ends it.
            // The refresh runs through Task.Run without being awaited, so refreshes can overlap.
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
            {
                if (source != cancellation) return false;

                Task.Run(async() => {

                    await proformaScreenView.currentDate();
                });
                return true;
            });

        }

        public void Stop()
        {
            // A new, already cancelled source is swapped in, so the running loop's reference check
            // fails at its next tick.
            CancellationTokenSource source = new CancellationTokenSource();
            source.Cancel();
            Interlocked.Exchange(ref this.cancellation, source);
            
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
            proformaScreenView.isEnabled = true;
        }

        async void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
           // The ClassId of the tapped Frame selects the module; any other value does nothing.
           var moduleName = (sender as Frame).ClassId;
                switch (moduleName)
                {
                    case "Arrastre":
                    proformaScreenView.isEnabled = false;
                    await Navigation.PushAsync(new ProformaArrastre(), true);
                    // This page is removed after the push, so going back from the module page does
                    // not return here.
                    Navigation.RemovePage(this);
                    break;
                    case "Storage":
                    proformaScreenView.isEnabled = false;
                    await Navigation.PushAsync(new ProformaStorage(), true);
                    Navigation.RemovePage(this);
                    break;
                    case "Reefer":
                    proformaScreenView.isEnabled = false;
                    await Navigation.PushAsync(new ProformaReefer(), true);
                    Navigation.RemovePage(this);
                    break;
                    default:
                        break;
                }

        }


        /// <summary>
        /// Shows or hides the slide menu through actions the menu container sets; if an action is
        /// unset, nothing happens.
        /// </summary>
        void TapGestureRecognizer_Tapped_1(System.Object sender, System.EventArgs e)
        {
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
