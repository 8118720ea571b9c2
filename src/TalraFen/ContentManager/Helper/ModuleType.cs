/*
 * Module kinds, each tagged with its wire name in a Description attribute.
 */
using System.ComponentModel;

namespace TalraFen.ContentManager.Helper
{
    public enum ModuleType
    {
        [Description("page")]
        Page,
        [Description("simple-catalog")]
        SimpleCatalog,
    }
}
