// TEMPORARY, for issue 7's branch only: ChatActivity's placeholder starts EventsActivity, which the events
// issue (5) brings into the build. Delete this file (and its line in Droid.csproj) when EventsActivity.cs is in.
using Android.App;

namespace Droid
{
	[Activity(Label = "EventListActivity")]
	public class EventsActivity : BaseActivity
	{
	}
}
