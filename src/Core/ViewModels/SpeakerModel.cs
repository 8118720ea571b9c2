/*
 * Holds one speaker's id, name, description and images.
 */
using System.Collections.Generic;

namespace Core.ViewModels
{
    public class SpeakerModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public List<string> Images { get; set; } = new List<string>();

        /// <summary>
        /// Takes the first image, or an empty string when the list is empty; for example
        /// ["a.png","b.png"] gives "a.png".
        /// </summary>
        public string ImgUrl => Images.Count == 0 ? string.Empty : Images[0];
    }
}
