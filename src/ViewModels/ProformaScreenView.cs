/*
 * Lists the three proforma calculations (Arrastre, Storage and Reefer), all with the "proforma"
 * icon, and fills FullName from secure storage, defaulting to "" when nothing is stored.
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
    public class ProformaScreenView : BaseView
    {
        public ObservableCollection<PRIRETIAMenu> prireTiaMenus { get; set; }

        public ProformaScreenView()
        {
            // Built in the constructor, so the list is complete before GetVariables starts. The
            // entries differ only in title and description, in the order written here.
            prireTiaMenus = new ObservableCollection<PRIRETIAMenu>
            {
                new PRIRETIAMenu { menuTitle = "Arrastre", menuDescription="Arrastre calculation.", menuIcon="proforma" },
                new PRIRETIAMenu { menuTitle = "Storage", menuDescription="Storage calculation.", menuIcon="proforma" },
                new PRIRETIAMenu { menuTitle = "Reefer", menuDescription="Reefer calculation.", menuIcon="proforma" }
            };

            // Runs without await; until SecureStorage answers, FullName keeps whatever value
            // BaseView gives it.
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
