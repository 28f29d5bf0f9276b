/*
 * Lists every UI screen and overlay kind, from popups and menus to the HUD and its damage layer.
 */
namespace Overload
{
    public enum UIElementType
    {
        SIMPLE_POPUP,
        TEASER_WARNING,
        CONTROL_SELECT_MENU,
        MAIN_MENU,
        UPSELL_MENU,
        TEASER_COMPLETE_MENU,
        PAUSE_MENU,
        DEATH_MENU,
        LEVEL_SELECT_MENU,
        DIFFICULTY_MENU,
        OPTIONS_MENU,
        CONTROLS_MENU,
        GRAPHICS_MENU,
        SOUND_MENU,
        LOAD_LEVEL_MENU,
        HUD,
        HUD_DAMAGE,
        /// <summary>
        /// Equals the count of element types above it, 17.
        /// </summary>
        NUM_UIELEMENT_TYPES
    }
} // namespace Overload
