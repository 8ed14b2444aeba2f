using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelriVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        // The two web service hosts every RestUrl is built from.
        public static string MobilePortHost = "https://mobileport.example";
        public static string BillingHost = "https://www.port-billing.example";

        public App()
        {
            InitializeComponent();
            MainPage = new NavigationPage(new MainPage());
        }
    }
}
