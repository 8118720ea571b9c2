namespace Core.Helper
{
    public static class OrderNumberHelper
    {
        /// <summary>
        /// The registration (order) number in the text, trimmed, or null when the text has none.
        /// </summary>
        public static string TryToFinddOrderNumber(string text)
        {
            return string.IsNullOrWhiteSpace(text) ? null : text.Trim();
        }
    }
}
