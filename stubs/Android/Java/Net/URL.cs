// Stand-in for Java.Net (Mono.Android): the project only imports the namespace.
namespace Java.Net
{
    public class URL : Java.Lang.Object
    {
        public URL(string spec)
        {
            Spec = spec;
        }

        public string Spec { get; }

        public override string ToString() => Spec;
    }
}
