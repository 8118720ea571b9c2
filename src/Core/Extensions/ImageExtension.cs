/*
 * Turns an Image into its full URL from its Path and Name.
 */
using Core.BackendModels;
using Core.Utils;
using System;

namespace Core.Extensions
{
    public static class ImageExtension
    {
        public static String GetUrl(this Image img)
        {
            return ImageUtils.GetUrl(img.Path, img.Name);
        }

    }
}
