/*
 * Supplies a three-entry manifest menu (OLRS status, billing, import proforma) and loads FullName
 * from secure storage in the same way as the other menu view models, with null turned into "".
 */
using VelriVan.Models;
using VelriVan.Services;
using VelriVan.Services.Interface;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelriVan.ViewModels
{
    public class ManifestInquiryScreenView : BaseView
    {
        public ObservableCollection<PRIRETIAMenu> prireTiaMenus { get; set; }

        public ManifestInquiryScreenView()
        {
            // Set in the constructor before GetVariables starts, so the list exists as soon as the
            // object does, in the order written here.
            prireTiaMenus = new ObservableCollection<PRIRETIAMenu>
            {
                new PRIRETIAMenu { menuTitle = "BOC OLRS Status", menuDescription="BOC hold status (Red Flag, X-RAY, Duty and Taxes).", menuIcon="bocholds" },
                new PRIRETIAMenu { menuTitle = "Billing Inquiry", menuDescription="Billing transactions (current invoices).", menuIcon="invoice" },
                new PRIRETIAMenu { menuTitle = "Import Proforma", menuDescription="Billing import proforma (CAWI, Storage, Reefer, Addl Storage and Reefer).", menuIcon="proforma"  }
            };

            // Not awaited, so FullName arrives after construction finishes.
            GetVariables();
        }
        private async Task GetVariables()
        {
            FullName = await SecureStorage.GetAsync("Fullname");
            if (FullName == null)
                FullName = "";
        }
    }
}
