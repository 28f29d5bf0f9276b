namespace Overload
{
    public enum StringOffset
    {
        LEFT, //left aligned, x offset is left side and char offset is +

        CENTER, //center aligned, x offset is start of string and char offset is +, -
        RIGHT, //right aligned, x offset is end of string and char offset is -

        NUM_STRING_OFFSTYPES
    } // StringOffset

    /// <summary>
    /// Shares its name with UnityEngine.CharacterInfo; code inside Overload resolves to this one.
    /// </summary>
    public struct CharacterInfo
    {
        public int x;
        public int y;
        public int width;
        public int height;
        public int xoffset;
        public int yoffset;
        public int xadvance;
    } // CharacterInfo
} // namespace Overload
