/*
 * Carries one export pre-advice record as plain settable properties without logic, combining
 * vessel and voyage details with container, booking and cargo fields, all held as text.
 */
namespace VelriVan.Models.PreAdvise
{
    public class PreAdviseExportData
    {
        public string vesselCode { get; set; }

        public string vesselName { get; set; }

        public string voyageNumber { get; set; }

        /// <summary>
        /// Kept apart from voyageNumber, so pairing the two is left to callers.
        /// </summary>
        public string voyageYear { get; set; }

        public string vesselOperator { get; set; }

        public string LCT { get; set; }

        public string containerNumber { get; set; }

        public string isoCode { get; set; }

        public string maxGrossWeight { get; set; }

        public string sealNo { get; set; }

        public string bookingReference { get; set; }

        public string commodityCode { get; set; }

        /// <summary>
        /// Nothing here compares this with maxGrossWeight or tareWeight.
        /// </summary>
        public string declaredGrossWeight { get; set; }

        public string damageCode { get; set; }

        public string shipperBroker { get; set; }

        public string portOfDischarge { get; set; }

        public string containerOperator { get; set; }

        public string billableParty { get; set; }

        public string tareWeight { get; set; }

        public string stowFactor { get; set; }

        public string plateNo { get; set; }

        /// <summary>
        /// Free text; no length limit is enforced here.
        /// </summary>
        public string remarks { get; set; }
    }
}
