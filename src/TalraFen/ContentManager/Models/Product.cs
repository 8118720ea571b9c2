/*
 * Plain data holder for a catalog product. It carries a title, price, currency text and category,
 * five numbered label and content pairs, a long description, a link, and a list of ProductImage
 * entries. Here Price is a float and Currency is a string, unlike in Phone. Images starts null.
 */
using System.Collections.Generic;

namespace TalraFen.ContentManager.Models
{
    public class Product
    {
        public Product()
        {
        }

        public string Title { get; set; }
        public string SubTitle { get; set; }
        public float Price { get; set; }
        public int CatalogId { get; set; }
        public string Currency { get; set; }
        public string CategoryId { get; set; }
        public string FirstCfLabel { get; set; }
        public string FirstCfContent { get; set; }
        public string SecondCfLabel { get; set; }
        public string SecondCfContent { get; set; }
        public string ThirdCfLabel { get; set; }
        public string ThirdCfContent { get; set; }
        public string ForthCfLabel { get; set; }
        public string ForthCfContent { get; set; }
        public string FifthCfLabel { get; set; }
        public string FifthCfContent { get; set; }
        public string LongDescriptionLabel { get; set; }
        public string LongDescription { get; set; }
        public string LinkMask { get; set; }
        public string LinkUrl { get; set; }
        public List<ProductImage> Images { get; set; }
    }
}
