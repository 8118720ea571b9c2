// Stand-in for Android.Media (Mono.Android): the project only imports the namespace.
namespace Android.Media
{
    public class AudioManager : Java.Lang.Object
    {
    }
}
