/*
 * Holds a user's account data in a serializable form and links one profile image file under
 * Constants.RootPath. The constructor points ProfileImage at that file only if it already exists,
 * and SaveImage writes new bytes there in the background. A user counts as a guest when both the
 * order number and TELBERELMember are null or empty.
 */
using System;
using System.IO;
using System.Threading;

namespace Core.ViewModels
{
    [Serializable]
    public class UserModel
    {
        static readonly string ImagePath = Constants.RootPath+"/image.png";

        public UserModel() 
        {
            if (File.Exists(ImagePath))
                ProfileImage = ImagePath;
        }

        public int Id { get; set; }
        public string OrderNumber { get; set; }
        public string TELBERELMember { get; set; }
        public string FirstName { get; set; }
        public string LastName{ get; set; }
        public string Email { get; set; }
        public string Password { get; set; }

        public bool IsGuest => 
            string.IsNullOrEmpty(OrderNumber) &&
            string.IsNullOrEmpty(TELBERELMember);

        public bool ShowNotification { get; set; }
        public string ProfileImage { get; set; }

        /// <summary>
        /// Returns before the file is written, so a UserModel built right after this call may not
        /// find the image yet.
        /// </summary>
        public static void SaveImage(byte[] data) 
        {
            ThreadPool.QueueUserWorkItem(_ => 
            {
                File.WriteAllBytes(ImagePath, data);
            });
        }
    }
}
