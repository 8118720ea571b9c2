/*
 * Request body for password recovery; the lower-case names become the JSON keys.
 */
namespace TalraFen.Api
{
    public class RecoverPasswordModel
    {
        public string email { get; set; }
        public string client_group { get; set; }
    }
}
