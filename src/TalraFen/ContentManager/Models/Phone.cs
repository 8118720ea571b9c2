/*
 * Plain data holder for a phone product. It carries descriptive text, a price with its currency,
 * label and value pairs for availability, delivery and model, a category, image references, and
 * like, comment and favorite markers. It has no behavior. Its list properties start null, so
 * callers must check them before enumerating.
 */
using System.Collections.Generic;

namespace TalraFen.ContentManager.Models
{
    public class Phone
    {
        public Phone()
        {
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string SubTitle { get; set; }
        public string Description { get; set; }
        public double Price { get; set; }
        public Currency Currency { get; set; }
        public string AvailabilityLabel { get; set; }
        public string AvailabilityValue { get; set; }
        public string DeliveryLabel { get; set; }
        public string DeliveryValue { get; set; }
        public string ModelLabel { get; set; }
        public List<string> ModelValues { get; set; }
        public string CategoryId { get; set; }
        public string CategoryName { get; set; }
        public List<string> Images { get; set; }
        public int? TestImgRes { get; set; }
        public byte[] ImgEdit { get; set; }
        public bool Favorite { get; set; }
        public int Likes { get; set; }
        public int Comments { get; set; }
    }
}
