/*
 * Reports download progress as items received out of a total, with a derived fraction and a
 * finished flag.
 */
using TalraFen.ContentManager.Helper;

namespace TalraFen.ContentManager.Helper
{

    public class DownloadProgress
    {
        public DownloadProgress(int itemsReceived, int totalItems)
        {
            ItemsReceived = itemsReceived;
            TotalItems = totalItems;
        }

        public int TotalItems { get; private set; }
        public int ItemsReceived { get; private set; }
        /// <summary>
        /// This is float division, so 3 of 4 gives 0.75, and a total of 0 gives NaN or infinity
        /// instead of throwing.
        /// </summary>
        public float PercentComplete { get { return (float)ItemsReceived / TotalItems; } }
        public string Filename { get; private set; }
        public bool IsFinished { get { return ItemsReceived == TotalItems; } }
    }
}
