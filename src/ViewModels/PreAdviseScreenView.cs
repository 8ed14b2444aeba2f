/*
 * Provides the two-entry pre-advise menu, Recirculation for empty containers and Export for laden
 * ones, and loads FullName from secure storage with null replaced by "".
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
    public class PreAdviseScreenView : BaseView
    {
        public ObservableCollection<PRIRETIAMenu> prireTiaMenus { get; set; }

        public PreAdviseScreenView()
        {
            // Both entries share the "currentbalance" icon; list order is the order written here.
            prireTiaMenus = new ObservableCollection<PRIRETIAMenu>
            {
                new PRIRETIAMenu { menuTitle = "Recirculation", menuDescription="Preadvise empty container.", menuIcon="currentbalance" },
                new PRIRETIAMenu { menuTitle = "Export", menuDescription="Preadvise laden container.", menuIcon="currentbalance" }
            };

            // Not awaited, so FullName is filled in after construction.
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
