/*
 * Holds one shared Language, created once from the Italian locale.
 */
using Ralrarex.Core.Lang;

namespace Core.Lang
{
    public static class LanguageManager
    {
        public static Language Default { get; } = Language.FromResource(Ralrarex.Core.Lang.Locale.Italian,null);
    }
}
