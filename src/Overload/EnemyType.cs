/*
 * Names the enemy kinds; NUM equals the count, 8.
 */
namespace Overload
{
    public enum EnemyType
    {
        CHARGER,
        DRONE,
        DUAL,
        MINIBOSS,
        RECOIL,
        BLADES,
        RECOIL_RED,
        REACTOR,
        NUM
    }
} // namespace Overload
