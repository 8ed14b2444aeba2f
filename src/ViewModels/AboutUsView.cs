/*
 * Supplies a fixed set of paragraphs about the port operator for an about screen. The list is
 * built once in the constructor and exposed as a bindable collection.
 */
using VelriVan.Models;
using System.Collections.ObjectModel;

namespace VelriVan.ViewModels
{

    public class AboutUsView : BaseView
    {
        /// <summary>
        /// Only the constructor fills this list. Because it is an ObservableCollection, later adds
        /// and removes reach bound views, but this auto-property's setter raises no change event of
        /// its own.
        /// </summary>
        public ObservableCollection<PRIRETIAMenu> prireTiaMenus { get; set; }

        public AboutUsView()
        {
            // Each entry becomes one paragraph in the list, and order here is display order. Only
            // menuDescription is set, so bindings to other PRIRETIAMenu members show their defaults.
            prireTiaMenus = new ObservableCollection<PRIRETIAMenu>()
            {
                new PRIRETIAMenu { menuDescription = "Bayside Terminals Inc. (BTI) is a stock exchange-listed port operator, developer and investor." },
                new PRIRETIAMenu { menuDescription = "We operate the North Harbor, the Port of Eastbay, Eastbay Container Terminal and off-dock yards in Riverside and Hillcrest." },
                new PRIRETIAMenu { menuDescription = "Collectively, these vital trade and transport gateways provide comprehensive ports and logistics services for containerized cargoes, bulk and break-bulk cargoes, project and rolling shipment and passengers -- unmatched service offerings in the regional supply-chain." },
                new PRIRETIAMenu { menuDescription = "Built on three decades of proven track-record and backed by the global leadership of industry giant DP World, our strategic foreign shareholder, BTI takes pride in providing reliable and competitive marine terminal services that support industries and connect economies." },

            };
        }

    }
}
