/*
 * Screens a notification can open; notification module ids are cast straight to these values.
 */
namespace Core
{
    public enum ScreenType
    {
        None = 0,

        Chat = 1,

        News = 1100,
        Home = 1098,
        Event = 1099,
    }
}
