/*
 * Supplies the TABS inquiry menu: four fixed entries, each with a title, description and icon
 * name, and the stored user's full name in FullName.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using VelriVan.Views;
using Acr.UserDialogs;
using VelriVan.Models;

namespace VelriVan.ViewModels
{
    public class TabsInquiryScreenView : BaseView
    {
        public ObservableCollection<PRIRETIAMenu> prireTiaMenus { get; set; }

        public TabsInquiryScreenView()
        {
            prireTiaMenus = new ObservableCollection<PRIRETIAMenu>
            {
                new PRIRETIAMenu {menuTitle = "TABS Transactions", menuDescription = "Search TABS transactions.", menuIcon = "transaction"},
                new PRIRETIAMenu {menuTitle = "TABS Current Balance", menuDescription = "TABS remaining balance per credit memo.", menuIcon = "currentbalance"},
                new PRIRETIAMenu {menuTitle = "TABS Penalties", menuDescription = "TABS no shows and late penalties.", menuIcon = "penalty"},
                new PRIRETIAMenu {menuTitle = "TABS Rebates", menuDescription = "Service rebates.", menuIcon = "rebates"}
            };

            // Not awaited, so the constructor returns first and FullName is filled in once
            // SecureStorage answers.
            GetVariables();
        }

        async Task GetVariables()
        {
            FullName = await SecureStorage.GetAsync("Fullname");
            // A missing stored name becomes an empty string instead of null.
            if (FullName == null)
                FullName = "";
        }
    }

}
