/*
 * The HTTP verb that IRequest.Proxy takes: POST or GET.
 */
namespace TalraFen.Api.Helper
{
    public enum RequestType
    {
        Post,
        Get,
    }
}
