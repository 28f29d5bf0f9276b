/*
 * Names the UI draw layers; NUM equals 2.
 */
namespace Overload
{
    public enum UIRenderLayer
    {
        BG,
        BASE,

        NUM
    }
} // namespace Overload
