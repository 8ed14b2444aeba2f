/*
 * Request body for the Miscellaneous mail and password send calls.
 */
namespace VelriVan.Models
{
    public class EmailSender
    {
        public string Sender { get; set; }
        public string BodyMessage { get; set; }
    }
}
