/*
 * Models HTTP headers as name/value pairs that CreateRequest adds only when HaveValue is true.
 * ContentTypeHeader fixes its name to Content-Type and takes its value from a ContentType lookup.
 */
namespace TalraFen.Api.WebService
{
	public class Header
	{
		public Header()
		{
		}

		public virtual string Name{get;set;}
		public virtual string Value{get;set;}
		public virtual bool HaveValue{ get{ return !string.IsNullOrEmpty(Value); } }
	}

	public class ContentTypeHeader : Header
	{
		readonly System.Collections.Generic.Dictionary<ContentType, string> ContentTypeMap;
		private const string CContentType = "Content-Type";
		ContentType _contentType;

		public ContentTypeHeader()
		{
			ContentTypeMap = new System.Collections.Generic.Dictionary<ContentType, string>();
			ContentTypeMap.Add(ContentType.None, string.Empty);
			ContentTypeMap.Add(ContentType.Json, "application/json");
		}

		public override string Name
		{
			get
			{
				return CContentType;
			}
			set
			{
				// Assigning Name throws, so initializers must leave it unset.
				throw new System.Exception("You can't change the name");
			}
		}

		public ContentType Type	
		{
			get
			{
				return _contentType;
			}
			set
			{
				_contentType = value;
				// None maps to an empty value, so HaveValue becomes false and no content type is
				// sent; an unmapped value throws KeyNotFoundException.
				Value = ContentTypeMap[value];
			}
		}
	}
}
