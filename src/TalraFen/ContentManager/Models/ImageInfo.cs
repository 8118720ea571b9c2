/*
 * Data holder for an image's name, path and encoded content, all stored as strings.
 */
namespace TalraFen.ContentManager.Models
{
    public class ImageInfo
    {
        public ImageInfo()
        {
        }

        public string ImageName { get; set; }

        public string ImagePath { get; set; }

        public string ImageBase64 { get; set; }
    }
}
