// Stand-in for Android.Content.Res.Resources (Mono.Android): the app's resources, read from its Resources folder.
using Android.Util;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static Resources App { get; } = new Resources();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        /// <summary>A dimension in pixels.</summary>
        public float GetDimension(int id) => ResourceTable.Dimension(id, DisplayMetrics);

        public int GetDimensionPixelSize(int id)
        {
            var px = GetDimension(id);
            var size = (int)(px + 0.5f);
            return size != 0 || px == 0 ? size : (px > 0 ? 1 : -1);
        }

        public int GetDimensionPixelOffset(int id) => (int)GetDimension(id);

        public int GetColor(int id) => ResourceTable.Color(id);

        /// <summary>Finds an id by name: "name" with type and package, or "[package:]type/name"; 0 when there is none.</summary>
        public int GetIdentifier(string name, string defType, string defPackage) => ResourceTable.Identifier(name, defType);

        public class NotFoundException : Android.Util.AndroidRuntimeException
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }
}

namespace Android.Content.Res
{
    /// <summary>The app's Assets folder, beside its Resources folder.</summary>
    public class AssetManager : Java.Lang.Object
    {
        internal static AssetManager App { get; } = new AssetManager();

        internal string PathOf(string fileName) =>
            System.IO.Path.Combine(System.IO.Path.GetDirectoryName(ResourceTable.Directory ?? "./Resources"), "Assets", fileName);

        public System.IO.Stream Open(string fileName) => System.IO.File.OpenRead(PathOf(fileName));

        public string[] List(string path)
        {
            var dir = PathOf(path);
            return System.IO.Directory.Exists(dir) ? System.Array.ConvertAll(System.IO.Directory.GetFileSystemEntries(dir), System.IO.Path.GetFileName) : new string[0];
        }
    }
}
