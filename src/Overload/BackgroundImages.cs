/*
 * Names the background images; NUM equals the image count, 4.
 */
namespace Overload
{
    public enum BackgroundImages
    {
        GAME_OVER,
        LOADING,
        MAIN_MENU,
        OPTIONS_MENU,
        NUM
    };
} // namespace Overload
