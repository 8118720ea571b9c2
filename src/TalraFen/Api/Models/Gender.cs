/*
 * Two gender values for API models, with Male as zero.
 */
namespace TalraFen.Api.Models
{
    public enum Gender
    {
        Male,
        Female
    }
}
