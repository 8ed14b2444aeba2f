/*
 * Builds the fixed four-entry top menu for binding and fills the inherited FullName from secure
 * storage, replacing a missing value with an empty string.
 */
using VelriVan.Models;
using VelriVan.Services;
using VelriVan.Services.Interface;
using Newtonsoft.Json;
using SlideOverKit;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelriVan.ViewModels
{
    public class MainScreenView : BaseView
    {
        public ObservableCollection<PRIRETIAMenu> prireTiaMenus { get; set; }

        public MainScreenView()
        {
            // Entries keep the order written here, and each menuIcon is a plain name string; every
            // description summarises what sits under that entry.
            prireTiaMenus = new ObservableCollection<PRIRETIAMenu>
            {
                new PRIRETIAMenu { menuTitle = "Vessel Inquiry", menuDescription="List vessel schedule and information.", menuIcon="vesselinquiry" },
                new PRIRETIAMenu { menuTitle = "Operational Inquiry", menuDescription="Container Inquiry, Truck Status, Demurrage Validity, Broker Pre Entry Check, Empty Quota Board", menuIcon="emptyquota" },
                new PRIRETIAMenu { menuTitle = "Manifest Inquiry", menuDescription="BOC OLRS Status, Billing Inquiry, Import Proforma", menuIcon="manifestinquiry"  },
                new PRIRETIAMenu { menuTitle = "TABS Inquiry", menuDescription="TABS Transactions, TABS Current Balance, TABS Penalties, TABS Search", menuIcon="tabsinquiry" }
            };
            // Started without await: the constructor returns at the first await inside, so
            // FullName is filled in later, once SecureStorage answers.
            GetVariables();
        }

        private async Task GetVariables()
        {
            FullName = await SecureStorage.GetAsync("Fullname");
            // GetAsync returns null when no "Fullname" key is stored, and the empty-string
            // fallback keeps FullName non-null for bindings.
            if (FullName == null)
                FullName = "";
        }
    }
}
