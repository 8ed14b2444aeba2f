/*
 * Holds a proforma storage result: the same header, flag and total fields as Arrastre and Reefer
 * plus an effectiveDate, the container list and per-container storage charges. Amounts are strings
 * defaulted to "0", and the lists stay null until assigned.
 */
using System.Collections.Generic;

namespace VelriVan.Models.Proforma
{
    public class Storage
    {
        public string ErrMessage { get; set; }
        public string registryNumber { get; set; }
        public string blNumber { get; set; }
        public string voyageYear { get; set; }
        public string cargoType { get; set; }

        public string storageBegin { get; set; }
        public string releaseDate { get; set; }
        public string effectiveDate { get; set; }
        public string withVAT { get; set; } = "0";
        public string withEWT { get; set; } = "0";
        public string grossAmount { get; set; } = "0";
        public string vatAmount { get; set; } = "0";
        public string ewtAmount { get; set; } = "0";
        public string invAmount { get; set; } = "0";

        public List<ContainerList> containerLists { get; set; }
        public List<StorageCharges> storageCharges { get; set; }
    }

    public class StorageCharges
    {
        public string businessUnitCode { get; set; }
        public string serviceCode { get; set; }
        public string serviceDescription { get; set; }
        public string containerNumber { get; set; }
        public string quantityVol { get; set; } = "0";
        /// <summary>
        /// Storage lines carry a day count beside quantity and rate, where reefer charges carry
        /// hours instead. All of these values are text.
        /// </summary>
        public string numberOfDays { get; set; } = "0";
        public string tariffRate { get; set; } = "0";
        public string totAmount { get; set; } = "0";
    }
}
