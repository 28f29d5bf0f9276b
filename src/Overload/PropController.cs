namespace Overload
{
    public enum EntityPropsType
    {
        Robot,
        Door,
        Item,
        Prop,
        Script,
        Trigger,
        Light,
        Special
    }

    /// <summary>
    /// None is 0, so an unset drop type reads as None.
    /// </summary>
    public enum DropTypes // used by any breakable prop
    {
        None,
        ShieldBoost,
        KeyGeneric,
        WeaponDriller
    }
} // namespace Overload
