/*
 * Four method names, with Get as the default zero value.
 */
namespace TalraFen.Api.WebService
{
    public enum MethodType
    {
        Get,
        Post,
        Put,
        Update
    }
}
