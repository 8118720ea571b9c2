/*
 * Internal contract exposing a base url, a content type and a timeout.
 */
namespace TalraFen.Api.Helper
{
    internal interface IClientConfig
	{
		string BaseUrl { get; }

		string ContentType { get; }

		int Timeout { get; }
	}
}
