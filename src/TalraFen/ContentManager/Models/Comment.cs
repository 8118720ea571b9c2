/*
 * Holds a user comment on a product, with its add time and edit time each stored as a date plus
 * time-zone fields. DataAdd and DataEdit have identical members but are separate types, so an
 * instance of one cannot be assigned to the other.
 */
using System;

namespace TalraFen.ContentManager.Models
{
    public class Comment
    {
        public Comment()
        {
        }

        public int Id { get; set; }
        public DataEdit DataEdited { get; set; }
        public DataAdd DataAdded { get; set; }
        public string ProductId { get; set; }
        public string UserName { get; set; }
        public string CommentUser { get; set; }

        public class DataAdd
        {
            public DataAdd()
            {
            }

            public DateTime Date { get; set; }
            public string Timezone_Type { get; set; }
            public string Timezone { get; set; }
        }

        public class DataEdit
        {
            public DataEdit()
            {
            }

            public DateTime Date { get; set; }
            public string Timezone_Type { get; set; }
            public string Timezone { get; set; }
        }
    }
}
