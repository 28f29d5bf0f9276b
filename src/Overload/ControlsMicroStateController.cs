/*
 * Lists the controls-menu screen states and every bindable input action. Members are numbered
 * implicitly from zero.
 */
namespace Overload
{
    public enum ControlsMicroState
    {
        MAIN,
        KEYBOARD,
        KEYBOARD_PRESS,
        MOUSE,
        JOYSTICK,
        JOYSTICK_PRESS
    }

    public enum CCInput
    {
        MOVE_LEFT,
        MOVE_RIGHT,
        MOVE_FORE,
        MOVE_BACK,
        MOVE_UP,
        MOVE_DOWN,

        TURN_LEFT,
        TURN_RIGHT,
        TURN_UP,
        TURN_DOWN,
        TURN_ROLL_LEFT,
        TURN_ROLL_RIGHT,

        SWITCH_WEAPON,
        SWITCH_MISSILE,
        ROLL90_LEFT,
        ROLL90_RIGHT,
        FIRE_WEAPON,
        FIRE_SECONDARY,
        USE_BOOST,
        TOGGLE_ZOOM,
        FIRE_FLARE,
        HEADLIGHT,

        MENU_UP,
        MENU_DOWN,
        MENU_LEFT,
        MENU_RIGHT,
        MENU_SELECT,
        MENU_BACK,

        PAUSE,
        /// <summary>
        /// NUM is 29, the number of inputs above it. Adding or reordering inputs shifts NUM and
        /// every later value.
        /// </summary>
        NUM
    };
} // namespace Overload
