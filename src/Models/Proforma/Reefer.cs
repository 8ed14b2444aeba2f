/*
 * Follows the Arrastre header layout without the wharfage flag, and adds per-container reefer
 * charges plus a separate service list with tariff rates. All quantities, hours, rates and totals
 * are strings defaulted to "0". The three lists stay null until assigned.
 */
using System.Collections.Generic;

namespace VelriVan.Models.Proforma
{
    public class Reefer
    {
        public string ErrMessage { get; set; }
        public string registryNumber { get; set; }
        public string blNumber { get; set; }
        public string voyageYear { get; set; }
        public string cargoType { get; set; }

        public string storageBegin { get; set; }
        public string releaseDate { get; set; }
        public string withVAT { get; set; } = "0";
        public string withEWT { get; set; } = "0";

        public string BOCStatus { get; set; }
        public string grossAmount { get; set; } = "0";
        public string vatAmount { get; set; } = "0";
        public string ewtAmount { get; set; } = "0";
        public string invAmount { get; set; } = "0";

        public List<ContainerList> containerLists { get; set; }
        public List<ReeferCharges> reeferCharges { get; set; }
        public List<ServiceList> serviceLists { get; set; }

    }

    public class ReeferCharges
    {
        public string serviceCode { get; set; }
        public string serviceDescription { get; set; }
        /// <summary>
        /// Each reefer charge is tied to one container by number and carries both plug-in and
        /// plug-out strings, while ContainerList has only a plug-out field.
        /// </summary>
        public string containerNumber { get; set; }
        public string businessUnitCode { get; set; }
        public string unitCode { get; set; }
        public string reeferPlugIn { get; set; }
        public string reeferPlugOut { get; set; }
        public string quantityVol { get; set; } = "0";
        public string totalHours { get; set; } = "0";
        public string tariffRate { get; set; } = "0";
        public string totAmount { get; set; } = "0";
    }

    /// <summary>
    /// Service entries carry no container number or amount. They hold only codes, a description, a
    /// type and a rate that starts at "0".
    /// </summary>
    public class ServiceList
    {
        public string serviceListCode { get; set; }
        public string serviceDescription { get; set; }
        public string serviceType { get; set; }
        public string contComm { get; set; }
        public string businessUnitCode { get; set; }
        public string tariffRate { get; set; } = "0";

    }
}
