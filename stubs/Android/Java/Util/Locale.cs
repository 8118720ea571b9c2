// Stand-in for Java.Util (Mono.Android): the project only imports the namespace.
namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        public static Locale Default { get; } = new Locale();
    }
}
