/*
 * Records one chosen phone with its quantity, model and display options for an order.
 */
using System.Collections.Generic;

namespace TalraFen.ContentManager.Models
{
    public class PhoneSelection
    {
        public PhoneSelection()
        {
        }

        public Phone Phone { get; set; }
        public int Quantity { get; set; }
        public string Model { get; set; }
        public string FontColor { get; set; }
        public string FontFace { get; set; }
        public int? FontSize { get; set; }
        public string BackgroundColor { get; set; }
        public List<ProductImage> OrderImages;

        /// <summary>
        /// Resets the selection for reuse. Model becomes empty rather than null, and Quantity
        /// becomes 1 rather than 0, so a cleared selection still counts as one item.
        /// </summary>
        public void Clear()
        {
            Phone = null;
            Model = string.Empty;
            FontColor = null;
            FontFace = null;
            FontSize = null;
            BackgroundColor = null;
            OrderImages = null;
            Quantity = 1;
        }
    }
}
