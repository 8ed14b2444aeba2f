/*
 * Holds one proforma arrastre result: registry, BL and voyage header fields, string flags and
 * totals, the containers involved and the itemized charges. Every amount and flag is text
 * defaulted to "0", so an unset value reads as zero rather than null. The two lists stay null
 * until a caller assigns them.
 */
using System.Collections.Generic;

namespace VelriVan.Models.Proforma
{
    public class Arrastre
    {
        public string ErrMessage { get; set; }
        public string registryNumber { get; set; }
        public string blNumber { get; set; }
        public string voyageYear { get; set; }
        public string cargoType { get; set; }

        public string storageBegin { get; set; }
        public string releaseDate { get; set; }
        /// <summary>
        /// Flags are strings rather than booleans, starting at "0". Only this model has a wharfage
        /// flag; Reefer and Storage do not.
        /// </summary>
        public string withVAT { get; set; } = "0";
        public string withEWT { get; set; } = "0";
        public string withWharfage { get; set; } = "0";

        public string BOCStatus { get; set; }

       
        public string grossAmount { get; set; } = "0";
        public string vatAmount { get; set; } = "0";
        public string ewtAmount { get; set; } = "0";
        public string invAmount { get; set; } = "0";

        public List<ContainerList> containerLists { get; set; }
        public List<ArrastreCharge> arrastreCharges { get; set; }
    }

    /// <summary>
    /// One itemized charge line, with quantity, rate and total kept as text for the caller to
    /// parse.
    /// </summary>
    public class ArrastreCharge
    {
        public string serviceCode { get; set; }
        public string serviceDescription { get; set; }
        public string serviceGroup { get; set; }
        public string businessUnitCode { get; set; }
        public string unitCode { get; set; }
        public string quantityVol { get; set; } = "0";
        public string tariffRate { get; set; } = "0";
        public string totAmount { get; set; } = "0";
        public string commodityType { get; set; }

       
    }
}
