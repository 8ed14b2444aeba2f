/*
 * One menu entry with its title, description and icon name.
 */
namespace VelriVan.Models
{
    public class PRIRETIAMenu
    {
        public string menuTitle { get; set; }
        public string menuDescription { get; set; }
        public string menuIcon { get; set; }
    }
}
