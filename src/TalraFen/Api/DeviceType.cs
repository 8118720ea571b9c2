/*
 * Enumerates the two device platforms, with iOS as zero.
 */
namespace TalraFen.Api
{
    public enum DeviceType
    {
        iOS,
        Android
    }
}
