/*
 * Query for the billing calls; ProformaView fills it with upper-cased registry and bill of lading,
 * plus a year-month-day validity date.
 */
namespace VelriVan.Models
{
    public class BillingParameters
    {
        public string RegistryNumber { get; set; }
        public string BillOfLading { get; set; }
        public string VoyageYear { get; set; }
        public int Location { get; set; }
        public bool WithVAT { get; set; }
        public string ValidityDate { get; set; }
    }
}
