/*
 * Ranks door lock levels from NONE; NUM equals 5.
 */
namespace Overload
{
    public enum DoorLock
    {
        NONE,
        LOW,
        MEDIUM,
        HIGH,
        LOCKED,
        NUM
    }
} // namespace Overload
