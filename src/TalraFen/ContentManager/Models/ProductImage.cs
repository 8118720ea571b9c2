/*
 * Holds one image as a file extension plus its data as text.
 */
namespace TalraFen.ContentManager.Models
{
    public class ProductImage
    {
        public ProductImage()
        {
        }

        public string Extension { get; set; }
        public string Data { get; set; }
    }
}
