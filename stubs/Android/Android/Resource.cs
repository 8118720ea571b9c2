// Stand-in for Android.Resource (Mono.Android): the framework's own resource ids.
namespace Android
{
    public sealed class Resource
    {
        public sealed class Color
        {
            public const int Transparent = 17170445;
        }

        public sealed class Id
        {
            public const int Content = 16908290;
        }
    }
}
