using UnityEngine;

namespace Overload
{
    /// <summary>
    /// Values must equal the project's layer indices; DEBRIS is 8, the first user layer. A mask bit
    /// is 1 &lt;&lt; value, e.g. ENEMIES gives 2048.
    /// </summary>
    public enum UnityObjectLayers
    {
        BUILTIN_0 = 0, // "Default"
        BUILTIN_1, // "TransparentFX"
        BUILTIN_2, // "Ignore Raycast"
        BUILTIN_3, // "Unused Layer 3"
        BUILTIN_4, // "Water"
        BUILTIN_5, // "UI"
        BUILTIN_6, // "Unused Layer 6"
        BUILTIN_7, // "Unused Layer 7"
        DEBRIS, // "Debris"
        PLAYER, // "Player"
        ITEMS, // "Items"
        ENEMIES, // "Enemies"
        PLAYER_PROJ, // "PlayerProj"
        ENEMY_PROJ, // "EnemyProj"
        LEVEL, // "Level"
        ENEMY_LEVEL, // "EnemyLevel"
        PLAYER_LEVEL, // "PlayerLevel"
        DOOR_SOLID, // "DoorSolid"
        DOOR_TRANSPARENT, // "DoorTransparent"
        PLAYER_TRIGGER, // "PlayerTrigger"
        ITEM_LEVEL, // "ItemLevel"
        PLAYER_PROJ_COL, // "PlayerProjCol",
    };
} // namespace Overload
