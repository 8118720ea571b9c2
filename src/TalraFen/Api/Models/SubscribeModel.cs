/*
 * Describes one event sign-up: name, address, contact details, gender, party size and a note;
 * EventService maps it to its request body.
 */
namespace TalraFen.Api.Models
{
    public class SubscribeModel
    {
        public string Name { get; set; }
        public Address Address { get; set; }
        public string MobileNumber { get; set; }
        public string Email { get; set; }
        public Gender Gender { get; set; }
        public int People { get; set; }
        public string Note { get; set; }
    }
}
