namespace Core
{
    /// <summary>
    /// Implemented by services that keep cached data.
    /// </summary>
    public interface ICache
    {
        /// <summary>
        /// Clear the cached files and refresh data
        /// </summary>
        void Reset();
    }
}
