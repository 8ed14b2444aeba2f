/*
 * Builds the operational menu at run time. Seven entries are always added, and two more depend on
 * flags kept in secure storage: "WithBoomGate" puts Boom Gate at the top, and "IsSLEIR" puts
 * Demurrage Validity right after Demurrage Inquiry. FullName is read last, with null turned into
 * "".
 */
using VelriVan.Models;
using VelriVan.Services;
using VelriVan.Services.Interface;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelriVan.ViewModels
{
    public class OperationalScreenView : BaseView
    {
        public ObservableCollection<PRIRETIAMenu> prireTiaMenus { get; set; }

        public OperationalScreenView()
        {
            // Not awaited. Everything up to the first SecureStorage await runs now, so
            // prireTiaMenus is already an empty collection when the constructor returns, and the
            // items arrive later through the collection's change events.
            GetVariables();
        }

        private async Task GetVariables()
        {
            prireTiaMenus = new ObservableCollection<PRIRETIAMenu>();

            PRIRETIAMenu prireTiaMenu = new PRIRETIAMenu();

            var withBoomGate = await SecureStorage.GetAsync("WithBoomGate");
            if(withBoomGate != null)
            {
                // Only the exact string "1" enables the entry; "0", any other text or a missing
                // key leaves Boom Gate out.
                if( (await SecureStorage.GetAsync("WithBoomGate"))  == "1"){
                    prireTiaMenu.menuTitle = "Boom Gate";
                    prireTiaMenu.menuDescription = "Override boom gate.";
                    prireTiaMenu.menuIcon = "boomgate";
                    prireTiaMenus.Add(prireTiaMenu);
                }
            }            

            // A fresh object is created for every entry because each Add stores the reference, and
            // reusing one instance would make later edits change earlier rows.
            prireTiaMenu = new PRIRETIAMenu();
            prireTiaMenu.menuTitle = "Container Inquiry";
            prireTiaMenu.menuDescription = "List current container information.";
            prireTiaMenu.menuIcon = "containerinquiry";
            prireTiaMenus.Add(prireTiaMenu);

            prireTiaMenu = new PRIRETIAMenu();
            prireTiaMenu.menuTitle = "Truck Status";
            prireTiaMenu.menuDescription = "Container current status.";
            prireTiaMenu.menuIcon = "truckstatus";
            prireTiaMenus.Add(prireTiaMenu);

            prireTiaMenu = new PRIRETIAMenu();
            prireTiaMenu.menuTitle = "Demurrage Inquiry";
            prireTiaMenu.menuDescription = "Display current demmurage validity.";
            prireTiaMenu.menuIcon = "demurrage";
            prireTiaMenus.Add(prireTiaMenu);

            // With both flags "1" the menu has nine entries; with neither it has seven, starting
            // at Container Inquiry.
            var SLEIR = await SecureStorage.GetAsync("IsSLEIR");
            if (SLEIR != null)
            {
                // Same exact-"1" rule as the boom gate flag. Demurrage Validity reuses the
                // "demurrage" icon of Demurrage Inquiry.
                if ((await SecureStorage.GetAsync("IsSLEIR")) == "1")
                {
                    prireTiaMenu = new PRIRETIAMenu();
                    prireTiaMenu.menuTitle = "Demurrage Validity";
                    prireTiaMenu.menuDescription = "Create and update demmurage validity.";
                    prireTiaMenu.menuIcon = "demurrage";
                    prireTiaMenus.Add(prireTiaMenu);
                }
            }

            prireTiaMenu = new PRIRETIAMenu();
            prireTiaMenu.menuTitle = "PreAdvise Container";
            prireTiaMenu.menuDescription = "Preadvise empty and laden containers.";
            prireTiaMenu.menuIcon = "preadvise";
            prireTiaMenus.Add(prireTiaMenu);

            prireTiaMenu = new PRIRETIAMenu();
            prireTiaMenu.menuTitle = "Broker Pre Entry Check";
            prireTiaMenu.menuDescription = "Check container holds, payment and other related terminal validation.";
            prireTiaMenu.menuIcon = "brokerpreentry";
            prireTiaMenus.Add(prireTiaMenu);

            prireTiaMenu = new PRIRETIAMenu();
            prireTiaMenu.menuTitle = "Request For Services (RFS)";
            prireTiaMenu.menuDescription = "Request for services, e.g. Spot Checking.";
            prireTiaMenu.menuIcon = "rfs";
            prireTiaMenus.Add(prireTiaMenu);

            prireTiaMenu = new PRIRETIAMenu();
            prireTiaMenu.menuTitle = "Empty Quota Board";
            prireTiaMenu.menuDescription = "View empty quota.";
            prireTiaMenu.menuIcon = "emptyquota";
            prireTiaMenus.Add(prireTiaMenu);

            // Read last, so FullName is set only after every menu entry has been added.
            FullName = await SecureStorage.GetAsync("Fullname");
            if (FullName == null)
                FullName = "";
        }
    }
}
