namespace Droid
{
	/// <summary>
	/// Placeholder until the chats issue brings ChatDetailsActivity.cs (and its missing half) into
	/// the build: this empty part lets EventDetailsActivity's chat handler compile. Drop it then.
	/// </summary>
	public partial class ChatDetailsActivity : BaseActivity
	{
	}
}
