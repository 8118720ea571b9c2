namespace Ralrarex.Core.Lang
{
    /// <summary>
    /// A language the texts are written in; ShortName names its resource.
    /// </summary>
    public class Locale
    {
        public static Locale Italian { get; } = new Locale("It");

        public string ShortName { get; }

        Locale(string shortName)
        {
            ShortName = shortName;
        }
    }
}
