/*
 * Plain holders: a menu entry's kind and title, and a carousel image path.
 */
namespace TireInsightBLE.Models
{
    public class HomeMenuItem
    {
        public MenuItemType Id { get; set; }
        public string Title { get; set; }
    }

    public class CarouselViewItem
    {
        public string newVehicleImage { get; set; }
    }
}
