/*
 * Status string returned by the Miscellaneous mail and password send calls.
 */
namespace VelriVan.Models
{
    public class EmailResult
    {
        public string EmailStatus { get; set; }
    }
}
