/*
 * Request content types, with None as the default zero value.
 */
namespace TalraFen.Api.WebService
{
    public enum ContentType
    {
        None,
        Json
    }
}
