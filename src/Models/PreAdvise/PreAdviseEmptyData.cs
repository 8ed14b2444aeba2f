/*
 * Holds one empty pre-advice record as plain settable properties with no validation; weights stay
 * strings, and consigneeReturn is the only non-string field.
 */
namespace VelriVan.Models.PreAdvise
{
    public class PreAdviseEmptyData
    {
        public string containerNumber { get; set; }

        public string containerOperator { get; set; }

        public string isoCode { get; set; }

        public string weightInTonnes { get; set; }

        public string damageCode { get; set; }

        public string tareWeight { get; set; }

        public string plateNo { get; set; }

        public bool consigneeReturn { get; set; }

        public string specialInstructions { get; set; }
    }
}
