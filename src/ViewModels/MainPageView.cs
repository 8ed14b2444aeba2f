/*
 * Supplies the fixed list of four menu entries for the main page, each with a title, a one-line
 * description and an icon name. Nothing is loaded from a service or from storage.
 */
using System.Collections.Generic;
using VelriVan.Models;
using VelriVan.Services;
using VelriVan.Services.Interface;
using Xamarin.Essentials;
using Acr.UserDialogs;

using System.Collections.ObjectModel;

namespace VelriVan.ViewModels
{
    public class MainPageView : BaseView
    {
        /// <summary>
        /// A plain auto-property, not routed through SetProperty, so assigning a new collection
        /// later raises no change notification to bindings.
        /// </summary>
        public ObservableCollection<PRIRETIAMenu> prireTiaMenus { get; set; }

        public MainPageView()
        {
            prireTiaMenus = new ObservableCollection<PRIRETIAMenu>
            {
                new PRIRETIAMenu(){ menuTitle="Container Inquiry",menuDescription="View container information.", menuIcon="containerinquiry"},
                new PRIRETIAMenu(){ menuTitle="Broker Pre Entry Check",menuDescription="Check container status.", menuIcon="brokerpreentry"},
                new PRIRETIAMenu(){ menuTitle="Empty Quota Board",menuDescription="View empty quota.", menuIcon="emptyquota"},
                new PRIRETIAMenu(){ menuTitle="Vessel Schedule",menuDescription="List vessel schedule and information.", menuIcon="vesselschedule"}
            };
        }
    }
}
