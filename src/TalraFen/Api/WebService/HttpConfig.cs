using System.Collections.Generic;
using System.Linq;

namespace TalraFen.Api.WebService
{
	/// <summary>
	/// Http config.
	/// </summary>
	public class HttpConfig
	{
		readonly ContentTypeHeader _contentType = new ContentTypeHeader();

		/// <summary>
		/// Initializes a new instance of the <see cref="HttpConfig"/> class.
		/// </summary>
		public HttpConfig()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HttpConfig"/> class.
		/// </summary>
		public HttpConfig(MethodType methodType, ContentType contentType)
		{
			Method = methodType;
			// ContentType.None maps to an empty value, so CreateRequest then leaves ContentType
			// unset.
			ContentHeader.Type = contentType;
		}

		/// <summary>
		/// Gets the default.
		/// </summary>
		/// <value>The default.</value>
		public static HttpConfig Default 
		{ 
			get
			{
				// Returns a new instance on each access, so changing it never affects other
				// callers.
				return new HttpConfig
				{
					ContentHeader = { Type = ContentType.Json}
				};
			}
		}

		/// <summary>
		/// Gets the headers.
		/// </summary>
		/// <value>The headers.</value>
		public IList<Header> Headers
		{
			get;
		} = new List<Header>();

		/// <summary>
		/// Gets or sets the method.
		/// </summary>
		/// <value>The method.</value>
		public MethodType Method
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the type of the content.
		/// </summary>
		/// <value>The type of the content.</value>
		public ContentTypeHeader ContentHeader
		{
			get
			{
				return _contentType;
			}
		}

		public void SetContentType(ContentType type)
		{
			ContentHeader.Type = type;
		}

		public void SetContentType(string type)
		{
			// Setting the raw value does not change ContentHeader.Type, so Type can disagree with
			// the header that is sent.
			ContentHeader.Value = type;
		}

		public void AddHeader(string name, string value)
		{
			AddOrUpdate(name, value);
		}

		/// <summary>
		/// Header names are matched by ordinal case-sensitive equality, so "Accept" and "accept"
		/// become two entries.
		/// </summary>
		private void AddOrUpdate(string name, string value)
		{
			var h = Headers.FirstOrDefault(e => e.Name == name);
			if(h != null)
				h.Value = value;
			else
				Headers.Add(new Header
				{
					Name = name,
					Value = value
				});
		}
	}
}
