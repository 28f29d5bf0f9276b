namespace Overload
{
    /// <summary>
    /// One atlas rectangle, given by its top-left corner and its size.
    /// </summary>
    public struct AtlasCoord
    {
        public int left;

        public int top;

        public int width;

        public int height;
    }

    /// <summary>
    /// Values count from 0 in declaration order, e.g. BOX_SOLID0 is 9, so inserting or reordering a
    /// name shifts every later index.
    /// </summary>
    public enum AtlasIndex0
    {
        BOX_GLOW1, 
        BOX_GLOW2, 
        BOX_GRAD_IN1, 
        BOX_GRAD_IN2, 
        BOX_GRAD_OUT1, 
        BOX_GRAD_OUT2, 
        BOX_OUTLINE1, 
        BOX_OUTLINE2, 
        BOX_OUTLINE3, 
        BOX_SOLID0, 
        BOX_SOLID1, 
        BOX_SOLID2, 
        DBL_ARROW1, 
        DBL_ARROW2, 
        DIAMOND_CROSS1, 
        DOT_GLOW0, 
        DOT_GLOW1, 
        DOT_GLOW2, 
        DOT_GLOW3, 
        DOT_MINI1, 
        DOT_SPARK1, 
        GLOW_BAR1, 
        GLOW_BAR2, 
        GRADIENT_DOWN, 
        GRADIENT_LEFT, 
        GRADIENT_LR, 
        GRADIENT_RIGHT, 
        GRADIENT_UD, 
        GRADIENT_UD_SPLIT, 
        GRADIENT_UP, 
        OUTLINE_GLOW1, 
        STREAK0, 
        STREAK0_GLOW, 
        STREAK1, 
        STREAK1_GLOW, 
        STREAK2, 
        STREAK2_GLOW, 
        /// <summary>
        /// From here on names are not alphabetical; position alone sets the index, e.g. GAMEFONT0_0
        /// is 37.
        /// </summary>
        GAMEFONT0_0, 
        DIAMOND_OUTLINE3, 
        DIAMOND_OUTLINE2, 
        DIAMOND_OUTLINE1, 
        DIAMOND1, 
        DIAMOND_GLOW2, 
        DIAMOND_GLOW1, 
        DIAMOND_GLOW0, 
        PROJ3, 
        PROJ2, 
        PROJ1, 
        OCT_GLOW1, 
        HEX1, 
        HEX_OUTLINE1, 
        AMMO2, 
        AMMO1, 
        TURRET_ICON1, 
        TURRET1, 
        TURRET2, 
        PLAYER_BASE0, 
        TURRET3, 
        BREAKABLE1, 
        BREAKABLE2, 
        BLOCK_POISON2, 
        BLOCK_POISON1, 
        BLOCK_CONTAINER1, 
        POWERUP1, 
        POWERUP_REFLEX1, 
        POWERUP_DAMAGE1, 
        POWERUP_RAPID1, 
        POWERUP_WIDE1, 
        POWERUP_SHIELD1, 
        POWERUP_SHIELD2, 
        PLAYER_BASE3, 
        POD0, 
        POD2, 
        POD1, 
        XP2, 
        XP1, 
        UPGRADE_SHOT1, 
        UPGRADE_SPEED1, 
        UPGRADE1, 
        ICON_BOMB1, 
        ICON_DRONE1, 
        ICON_WARP1, 
        ICON_SLOWMO1, 
        TITLE2, 
        TITLE1, 
        CONTROL_HEX2, 
        CONTROL_HEX1, 
        CONTROL_PAUSE1, 
        RETICLE1
    }
} // namespace Overload
