/*
 * Defines unlock levels, item kinds, camera shake kinds, weapon, missile and projectile kinds, and
 * upgrade kinds. Each enum ends in NUM, whose value is the count of members before it. Members are
 * numbered implicitly from zero, except CameraShakeType's NONE, which is set to zero explicitly.
 */
namespace Overload
{
    public enum Unlock
    {
        /// <summary>
        /// Values rise from LOCKED 0 through SUPER_UPGRADED 3, with NUM at 4.
        /// </summary>
        LOCKED,
        UNLOCKED,
        UPGRADED, //only applies to primary
        SUPER_UPGRADED, //only applies to primary
        NUM
    } //Unlock

    public enum ItemType
    {
        KEY_GENERIC,
        POWERUP_SHIELD,
        POWERUP_ENERGY,
        POWERUP_AMMO,
        WEAPON_DRILLER,
        WEAPON_FLAK,
        WEAPON_VORTEX,
        WEAPON_THUNDERBOLT,
        MISSILE_FALCON,
        MISSILE_HUNTER,
        MISSILE_CREEPER,
        MISSILE_DEVASTATOR,
        /// <summary>
        /// NUM is 12 here.
        /// </summary>
        NUM
    }; //item_type

    //===============================================================================
    // WEAPON RELATED
    //===============================================================================

    public enum CameraShakeType
    {
        NONE = 0,
        EXPLODE_SMALL,
        EXPLODE_MEDIUM,
        START_BOOST,
        FIRE_DRILLER,
        FIRE_THUNDER,
        CHARGE_THUNDER,
        FIRE_IMPULSE,
        FIRE_FLAK,
        POWERUP_PICKUP,
        PLAYER_DAMAGE,
        FIRE_FALCON,
        FIRE_DEVASTATOR,
        EXPLODE_LARGE,
        /// <summary>
        /// NUM is 14, so shake values run 0 to 13.
        /// </summary>
        NUM
    }
    //SHAKE_TYPE

    public enum WeaponType
    {
        IMPULSE,
        DRILLER,
        REFLEX,
        FLAK_CANNON,
        VORTEX,
        THUNDERBOLT,
        /// <summary>
        /// DRILLER is 1 and REFLEX is 2 here, but ProjType swaps them, so a value cast between the
        /// two enums names a different weapon.
        /// </summary>
        NUM
    }

    public enum MissileType
    {
        FALCON,
        CHARGES,
        HUNTER,
        CREEPER,
        SMART_MAYBE,
        DEVASTATOR,
        /// <summary>
        /// NUM is 6; FALCON is 0 here but 6 in ProjType.
        /// </summary>
        NUM
    }

    public enum ProjType
    {
        IMPULSE,
        REFLEX,
        FLAK_CANNON,
        DRILLER,
        VORTEX,
        THUNDERBOLT,
        FALCON,
        CHARGES,
        HUNTER,
        CREEPER,
        SMART_MAYBE,
        DETONATOR,
        FLAK_MINI,
        MELEE,
        ENEMY_CORE1,
        ENEMY_MISSILE1,
        CORE3,
        FLARE,
        /// <summary>
        /// NUM is 18; ProjType has no DEVASTATOR member.
        /// </summary>
        NUM
    } // proj_type

    public enum UpgradeType
    {
        SPEED,
        ARMOR,
        AMMO,
        NUM
    }
} // namespace Overload
