/*
 * Kinds of stored app content file: language, modules, user and client settings.
 */
namespace TalraFen.ContentManager.Helper
{
    public enum AppContentFileType
    {
        Langauge,
        ContentModules,
        User,
        ClientSettings
    }
}
