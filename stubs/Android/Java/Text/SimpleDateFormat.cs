// Stand-in for Java.Text (Mono.Android): the project only imports the namespace.
namespace Java.Text
{
    public class SimpleDateFormat : Java.Lang.Object
    {
        public SimpleDateFormat(string pattern)
        {
            Pattern = pattern;
        }

        public string Pattern { get; }
    }
}
