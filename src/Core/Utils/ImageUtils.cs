/*
 * Builds an image URL as "{ContentUrl}/{path}/{name}" from the default network config.
 */
using System;

namespace Core.Utils
{
    public static class ImageUtils
    {
        public static String GetUrl(String path, String name)
        {
            return String.Format("{0}/{1}/{2}", Net.NetworkConfig.Default.ContentUrl, path, name);
        }
    }
}
