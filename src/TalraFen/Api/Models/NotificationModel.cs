using System;

namespace TalraFen.Api.Models
{
	/// <summary>
	/// Notification model.
	/// </summary>
	[Serializable]
	public class NotificationModel
	{
		#region Public properties
		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		public int Id
		{
			get;
			set;
		}
			
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="NotificationModel"/> is read.
		/// </summary>
		/// <value><c>true</c> if read; otherwise, <c>false</c>.</value>
		public bool Read
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="NotificationModel"/> is Ack.
		/// </summary>
		/// <value><c>true</c> if ack; otherwise, <c>false</c>.</value>
		public bool Ack
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>The title.</value>
		public string Title
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the message.
		/// </summary>
		/// <value>The message.</value>
		public string Message
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		public int ModuleId
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		public int? SubModuleId
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the tag.
		/// </summary>
		/// <value>The tag.</value>
		public object Tag
		{
			get;
			set;					
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Two notifications count as equal when they share the same Id, whatever their other
		/// fields hold.
		/// </summary>
		public override bool Equals (object obj)
		{
			var input = obj as NotificationModel;

			if (obj == null)
				return false;

			return input == null ? false : input.GetHashCode () == this.GetHashCode ();
		}

		/// <summary>
		/// The hash is the Id, so a Set or Dictionary treats notifications with the same Id as
		/// duplicates.
		/// </summary>
		public override int GetHashCode ()
		{
			return Id;
		}
		#endregion
	}
}
