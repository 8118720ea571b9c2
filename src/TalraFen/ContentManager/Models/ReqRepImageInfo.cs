/*
 * Extends ImageInfo with an AnswerId string, kept in a plain backing field with no checks.
 */
namespace TalraFen.ContentManager.Models
{
    public class ReqRepImageInfo : ImageInfo
    {
        public ReqRepImageInfo()
        {
        }

        private string answerId;
        public string AnswerId
        {
            get { return answerId; }
            set { answerId = value; }
        }

    }
}
