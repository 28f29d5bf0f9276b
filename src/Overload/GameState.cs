/*
 * Lists the game's top-level states: start-up and teaser screens, menus, gameplay, level loading
 * and game over.
 */
namespace Overload
{
    public enum GameState
    {
        INIT,

        TEASER_WARNING,
        CONTROLLER_SELECT,
        TEASER_COMPLETE_SCREEN,
        UPSELL_SCREEN,

        MAIN_MENU,
        LEVEL_SELECT,
        DIFFICULTY_SELECT,
        ACHIEVEMENTS,
        OPTIONS,
        CONTROLS_OPTIONS,
        GRAPHICS_OPTIONS,
        SOUND_OPTIONS,

        GAMEPLAY,

        LOAD_LEVEL,
        GAME_OVER,
    }
} // namespace Overload
