/*
 * Keeps one process-wide user name and password in static properties, and each Create call builds
 * a new UserModel from their current values.
 */
using Core.ViewModels;

namespace Core.Models
{
    public static class UserCredential
    {
        public static string User { get; set; }
        public static string Password { get; set; }
        public static bool Remember { get; set; } = false;

        public static UserModel Create()
        {
            return new UserModel
            {
                Email = User,
                Password = Password
            };
        }
    }
}
