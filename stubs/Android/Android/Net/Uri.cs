// Stand-in for Android.Net.Uri (Mono.Android): a parsed URI string.
namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string _text;

        Uri(string text)
        {
            _text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString ?? throw new System.ArgumentNullException(nameof(uriString)));

        public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri);

        public string Scheme
        {
            get
            {
                // Android gives "mailto" for "mailto:x", but this stub needs a slash after the
                // colon, else it returns null.
                var colon = _text.IndexOf(':');
                return colon > 0 && _text.IndexOf('/') > colon ? _text.Substring(0, colon) : null;
            }
        }

        public string Path => System.Uri.TryCreate(_text, System.UriKind.Absolute, out var u) ? System.Uri.UnescapeDataString(u.AbsolutePath) : _text;

        public string Host => System.Uri.TryCreate(_text, System.UriKind.Absolute, out var u) ? u.Host : null;

        public override string ToString() => _text;

        public override bool Equals(object obj) => obj is Uri other && other._text == _text;

        public override int GetHashCode() => _text.GetHashCode();
    }
}
