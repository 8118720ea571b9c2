/*
 * Plain data for an event category: its id, colour, description and logo.
 */
namespace Core.ViewModels
{
    public class EventCategoriesModel
    {

        public int Id { get; set; }

        public string Color { get; set; }

        public string Description { get; set; }

    

        public string Logo { get; set; }
    }
}
