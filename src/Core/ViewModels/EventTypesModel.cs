/*
 * View model for an event type, with its banner held as a string.
 */
namespace Core.ViewModels
{
    public class EventTypesModel
    {
        public EventTypesModel()
        {
        }

        public int Id { get; set; }
        public string Description { get; set; }
        public string Banner { get; set; }
    }
}
