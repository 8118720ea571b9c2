/*
 * Internal contract for an HTTP request. Callers set the url, JSON body, headers and
 * configuration, then send it by GET, by POST, or through Proxy with a RequestType; each send
 * returns a JObject.
 */
using System.Collections.Generic;

using TalraFen.Api.Helper;

using Newtonsoft.Json.Linq;

namespace TalraFen.Api.WebService
{
    internal interface IRequest
	{
		JObject HttpGet();

		JObject HttpPost();

		JObject Proxy(RequestType type);

		ClientConfig Configuration
		{
			get; set;
		}

		string RequestUrl
		{
			get; set;
		}

		string JsonData
		{
			get; set;
		}

		Dictionary<string, string> HeadersCollection
		{
			get; set;
		}
	}
}
