/*
 * Two small enums: an owner kind, and the registration kind that IUserService.Register takes.
 */
namespace Core.ViewModels
{
    public enum Owner
    {
        Event,
        Speech
    }

    public enum RegisterType
    {
        Telberel,
        Guess
    }
}
