/*
 * Holds the game's input bindings and per-frame input state as static data. Every logical action,
 * indexed by CCInput, has a primary and an alternate joystick binding and a primary and an
 * alternate key binding. InitControl gathers Rewired joysticks, installs default bindings and then
 * loads any saved ones over them; rebinding uses DetectKBType or DetectButtonOrAxis with
 * SetInputKB or SetInputJoystick, and WriteControlData stores the result in the format
 * ReadControlData parses. UpdateDevice must run once per frame before the press queries or menu
 * helpers are read, as it advances the counters they test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Rewired;

namespace Overload
{
public static class Controls
{
    /// <summary>
    /// An axis must cross this value, in either direction, during the current frame to be captured
    /// as a binding by DetectButtonOrAxis.
    /// </summary>
    public const float AXIS_MIN = 0.75f;

    public static int num_joysticks = 0;
    public static List<Joystick> joysticks = new List<Joystick>();
    /// <summary>
    /// Set by InitControl to the last joystick in the list that supports vibration; stays null if
    /// none does.
    /// </summary>
    public static Joystick joystick_to_vibrate = null;

    /// <summary>
    /// Wheel directions stored as pseudo key codes in the key binding arrays; GetKeyInput,
    /// DetectKBType and GetKeyCodeName handle them separately from real keys.
    /// </summary>
    public const int MOUSE_WHEEL_POS = 500;
    public const int MOUSE_WHEEL_NEG = 501;

    /// <summary>
    /// Key captured by the most recent successful DetectKBType call.
    /// </summary>
    public static KeyCode m_captured_input;

    /// <summary>
    /// These four arrays are indexed by (int)CCInput and hold the primary and alternate bindings of
    /// each action.
    /// </summary>
    public static RWInput[] m_input_joy = new RWInput[(int)CCInput.NUM];
    public static RWInput[] m_input_joy_alt = new RWInput[(int)CCInput.NUM];

    public static KeyCode[] m_input_kc = new KeyCode[(int)CCInput.NUM];
    public static KeyCode[] m_input_kc_alt = new KeyCode[(int)CCInput.NUM];
    /// <summary>
    /// Per-action press state set by UpdateKey: 0 idle, n ≥ 1 for the nth consecutive frame held,
    /// -1 on the frame after release.
    /// </summary>
    private static int[] m_input_count = new int[(int)CCInput.NUM];
    /// <summary>
    /// Indexed by StateManager.opt_deadzone, so that option must stay within 0–4.
    /// </summary>
    public static float[] DEADZONE_ADDITIONAL = new float[5] { 0f, 0.15f, 0.30f, 0.45f, 0.60f };

    /// <summary>
    /// Recomputed in UpdateDevice from the ramp and frame time; a held menu direction repeats after
    /// this many frames.
    /// </summary>
    private static float menu_repeat_timer = 12f; // Frames between
    private static float MENU_REPEAT_RAMP = 0.3f;    // Seconds between repeats (shrinks while a direction is held)
    /// <summary>
    /// Each repeat multiplies the ramp by this, down to 0.1 s: 0.3, 0.255, 0.217 and so on, so
    /// holding a direction scrolls faster over time.
    /// </summary>
    private static float MENU_REPEAT_DECAY = 0.85f;

    public static Vector2 mouse_pos_prev = Vector2.zero;

    public static readonly string CONFIG_FILENAME = Application.persistentDataPath + "/ControlConfigData.txt";
    /// <summary>
    /// First line of the saved file; ReadControlData ignores a file whose first line differs.
    /// </summary>
    public static string CONFIG_KEY = "RPCK";

    public static void InitControl()
    {
        foreach (Joystick j in ReInput.controllers.Joysticks)
        {
            joysticks.Add(j);
        }

        num_joysticks = joysticks.Count;

        foreach (Joystick j in joysticks)
        {
            if (j.supportsVibration)
            {
                joystick_to_vibrate = j;
            }
        }

        for (int i = 0; i < (int)CCInput.NUM; ++i)
        {
            m_input_count[i] = 0;
        }

        // Defaults go in first so that entries read from the saved file replace them; actions
        // missing from the file, or left unread after a parse error, keep their defaults.
        ResetJoystick();
        ResetKBMouse();

        ReadControlData();
    }

    public static void VibrateStick(float left = 0f, float right = 0f)
    {
        if (joystick_to_vibrate != null)
        {
            // With vibration turned off the motors are forced to zero, so a rumble already running
            // stops.
            if (Overload.StateManager.opt_use_vibration == 1)
            {
                joystick_to_vibrate.vibrationLeftMotor = left;
                joystick_to_vibrate.vibrationRightMotor = right;
            }
            else
            {
                joystick_to_vibrate.vibrationLeftMotor = 0f;
                joystick_to_vibrate.vibrationRightMotor = 0f;
            }
        }
    }

    /// <summary>
    /// Wipes every joystick binding, then restores the menu bindings on controller 0 (axis 0 for
    /// left/right, axis 1 for up/down, buttons as alternates, buttons 0 and 1 for select and back),
    /// so menus stay usable after any reset.
    /// </summary>
    public static void ClearJoystick()
    {
        for (int i = 0; i < (int)CCInput.NUM; ++i)
        {
            m_input_joy[i].Clear();
            m_input_joy_alt[i].Clear();
        }
        m_input_joy[(int)CCInput.MENU_LEFT].SetAxis(0, 0, false);
        m_input_joy[(int)CCInput.MENU_RIGHT].SetAxis(0, 0, true);
        m_input_joy[(int)CCInput.MENU_UP].SetAxis(0, 1, true);
        m_input_joy[(int)CCInput.MENU_DOWN].SetAxis(0, 1, false);

        m_input_joy_alt[(int)CCInput.MENU_LEFT].SetButton(0, 14);
        m_input_joy_alt[(int)CCInput.MENU_RIGHT].SetButton(0, 12);
        m_input_joy_alt[(int)CCInput.MENU_UP].SetButton(0, 11);
        m_input_joy_alt[(int)CCInput.MENU_DOWN].SetButton(0, 13);


        m_input_joy[(int)CCInput.MENU_SELECT].SetButton(0, 0);
        m_input_joy[(int)CCInput.MENU_BACK].SetButton(0, 1);
    }

    /// <summary>
    /// Rebuilds joystick defaults on controller 0: the gamepad branch lays out move, turn, fire and
    /// action bindings, and the other branch binds only turning and firing, with yaw and pitch on
    /// axes 0 and 1. alt_version changes only the vertical move, secondary fire and missile-switch
    /// bindings.
    /// </summary>
    public static void ResetJoystick(bool gamepad = true, bool alt_version = false)
    {
        ClearJoystick();

        if (gamepad)
        {
            // Strafe:
            m_input_joy[(int)CCInput.MOVE_LEFT].SetAxis(0, 0, false);
            m_input_joy[(int)CCInput.MOVE_RIGHT].SetAxis(0, 0, true);
            // Forward/reverse:
            m_input_joy[(int)CCInput.MOVE_FORE].SetAxis(0, 1, true);
            m_input_joy[(int)CCInput.MOVE_BACK].SetAxis(0, 1, false);
            if (alt_version)
            {
                m_input_joy[(int)CCInput.MOVE_DOWN].SetButton(0, 0);
                m_input_joy[(int)CCInput.MOVE_UP].SetButton(0, 3);

                m_input_joy[(int)CCInput.SWITCH_WEAPON].SetButton(0, 1);
                m_input_joy[(int)CCInput.FIRE_SECONDARY].SetAxis(0, 4, true);

                m_input_joy[(int)CCInput.SWITCH_MISSILE].SetButton(0, 4);
            }
            else
            {
                m_input_joy[(int)CCInput.MOVE_DOWN].SetAxis(0, 4, true);
                m_input_joy[(int)CCInput.MOVE_UP].SetButton(0, 4);

                m_input_joy[(int)CCInput.SWITCH_WEAPON].SetButton(0, 1);
                m_input_joy[(int)CCInput.FIRE_SECONDARY].SetButton(0, 5);

                m_input_joy[(int)CCInput.SWITCH_MISSILE].SetButton(0, 2);
            }
  
            m_input_joy[(int)CCInput.FIRE_WEAPON].SetAxis(0, 5, true);

            // Action buttons
            m_input_joy[(int)CCInput.FIRE_FLARE].SetButton(0, 9);
            m_input_joy[(int)CCInput.USE_BOOST].SetButton(0, 10);

            // Turning
            m_input_joy[(int)CCInput.TURN_LEFT].SetAxis(0, 2, false);
            m_input_joy[(int)CCInput.TURN_RIGHT].SetAxis(0, 2, true);
            m_input_joy[(int)CCInput.TURN_DOWN].SetAxis(0, 3, true);
            m_input_joy[(int)CCInput.TURN_UP].SetAxis(0, 3, false);
            m_input_joy[(int)CCInput.PAUSE].SetButton(0, 7);
        }
        else
        {
            // Yaw:
            m_input_joy[(int)CCInput.TURN_LEFT].SetAxis(0, 0, false);
            m_input_joy[(int)CCInput.TURN_RIGHT].SetAxis(0, 0, true);
            // Pitch:
            m_input_joy[(int)CCInput.TURN_DOWN].SetAxis(0, 1, false);
            m_input_joy[(int)CCInput.TURN_UP].SetAxis(0, 1, true);
            // Stick buttons to fire
            m_input_joy[(int)CCInput.FIRE_WEAPON].SetButton(0, 0);
            m_input_joy[(int)CCInput.FIRE_SECONDARY].SetButton(0, 1);
        }
    }

    /// <summary>
    /// Sets every key binding to None, then restores the menu keys and the pause key; Escape serves
    /// both back and pause.
    /// </summary>
    public static void ClearKBMouse()
    {
        for (int i = 0; i < (int)CCInput.NUM; ++i)
        {
            m_input_kc[i] = KeyCode.None;
            m_input_kc_alt[i] = KeyCode.None;
        }
        m_input_kc[(int)CCInput.MENU_LEFT] = KeyCode.LeftArrow;
        m_input_kc[(int)CCInput.MENU_RIGHT] = KeyCode.RightArrow;
        m_input_kc[(int)CCInput.MENU_UP] = KeyCode.UpArrow;
        m_input_kc[(int)CCInput.MENU_DOWN] = KeyCode.DownArrow;
        m_input_kc[(int)CCInput.MENU_SELECT] = KeyCode.Return;
        m_input_kc_alt[(int)CCInput.MENU_SELECT] = KeyCode.Mouse0;
        m_input_kc[(int)CCInput.MENU_BACK] = KeyCode.Escape;
        m_input_kc[(int)CCInput.PAUSE] = KeyCode.Escape;
        m_input_kc_alt[(int)CCInput.PAUSE] = KeyCode.Pause;
    }

    /// <summary>
    /// A key may serve only one main action. Any slot below MENU_UP that holds kc, primary or alt,
    /// is cleared before kc is assigned. For example, binding W to USE_BOOST unbinds it from MOVE_FORE.
    /// Menu slots are not checked, so a key can drive both a game action and a menu action.
    /// </summary>
    public static void SetInputKB(int idx, bool alt, KeyCode kc)
    {
        for (int i = 0; i < (int)CCInput.MENU_UP; ++i)
        {
            if (m_input_kc[i] == kc)
            {
                m_input_kc[i] = KeyCode.None;
            }
            if (m_input_kc_alt[i] == kc)
            {
                m_input_kc_alt[i] = KeyCode.None;
            }
        }

        if (alt)
        {
            m_input_kc_alt[idx] = kc;
        }
        else
        {
            m_input_kc[idx] = kc;
        }
    }

    public static void SetInputJoystick(int idx, bool alt, RWInput rwi)
    {
        // Same one-action rule as SetInputKB, using Match to find slots below MENU_UP that already
        // hold this joystick input.
        for (int i = 0; i < (int)CCInput.MENU_UP; ++i)
        {
            if (m_input_joy[i].Match(rwi))
            {
                m_input_joy[i].Clear();
            }
            if (m_input_joy_alt[i].Match(rwi))
            {
                m_input_joy_alt[i].Clear();
            }
        }

        if (alt)
        {
            m_input_joy_alt[idx].Copy(rwi);
        }
        else
        {
            m_input_joy[idx].Copy(rwi);
        }
    }

    /// <summary>
    /// Installs keyboard defaults over ClearKBMouse: kb_only puts firing on the keyboard with mouse
    /// buttons as alternates, otherwise firing and boost go on the mouse and wheel-up cycles
    /// weapons. Turning, weapon select and menu keys are shared by both layouts, and the arrow keys
    /// drive both turning and menus since menu slots are separate.
    /// </summary>
    public static void ResetKBMouse(bool kb_only = false)
    {
        ClearKBMouse();
        // For keyboard only:
        if (kb_only)
        {
            // Mouse as alternates for firing
            m_input_kc_alt[(int)CCInput.FIRE_WEAPON] = KeyCode.Mouse0;
            m_input_kc_alt[(int)CCInput.FIRE_SECONDARY] = KeyCode.Mouse1;
            m_input_kc_alt[(int)CCInput.FIRE_FLARE] = KeyCode.Mouse2;
            // Action buttons
            m_input_kc[(int)CCInput.FIRE_WEAPON] = KeyCode.Space;
            m_input_kc[(int)CCInput.FIRE_SECONDARY] = KeyCode.LeftShift;
            m_input_kc[(int)CCInput.FIRE_FLARE] = KeyCode.LeftControl;
            m_input_kc[(int)CCInput.USE_BOOST] = KeyCode.RightControl;
            // Movement
            m_input_kc[(int)CCInput.MOVE_LEFT] = KeyCode.A;
            m_input_kc[(int)CCInput.MOVE_RIGHT] = KeyCode.D;
            m_input_kc[(int)CCInput.MOVE_FORE] = KeyCode.W;
            m_input_kc[(int)CCInput.MOVE_BACK] = KeyCode.S;
            m_input_kc[(int)CCInput.MOVE_UP] = KeyCode.E;
            m_input_kc[(int)CCInput.MOVE_DOWN] = KeyCode.C;
            m_input_kc[(int)CCInput.TURN_ROLL_LEFT] = KeyCode.Q;
            m_input_kc[(int)CCInput.TURN_ROLL_RIGHT] = KeyCode.R;
        }

        // Keyboard and mouse
        else
        {
            // Action buttons
            m_input_kc[(int)CCInput.FIRE_WEAPON] = KeyCode.Mouse0;
            m_input_kc[(int)CCInput.FIRE_SECONDARY] = KeyCode.Mouse1;
            m_input_kc[(int)CCInput.FIRE_FLARE] = KeyCode.Mouse4;
            m_input_kc_alt[(int)CCInput.FIRE_FLARE] = KeyCode.R;
            m_input_kc[(int)CCInput.USE_BOOST] = KeyCode.Mouse2;
            // Weapon cycling on the mouse wheel
            m_input_kc_alt[(int)CCInput.SWITCH_WEAPON] = (KeyCode)MOUSE_WHEEL_POS;
            // Main controls
            m_input_kc[(int)CCInput.MOVE_LEFT] = KeyCode.A;
            m_input_kc[(int)CCInput.MOVE_RIGHT] = KeyCode.D;
            m_input_kc[(int)CCInput.MOVE_FORE] = KeyCode.W;
            m_input_kc[(int)CCInput.MOVE_BACK] = KeyCode.S;
            m_input_kc[(int)CCInput.MOVE_UP] = KeyCode.Space;
            m_input_kc[(int)CCInput.MOVE_DOWN] = KeyCode.LeftShift;
            m_input_kc[(int)CCInput.TURN_ROLL_LEFT] = KeyCode.Q;
            m_input_kc[(int)CCInput.TURN_ROLL_RIGHT] = KeyCode.E;
        }

        // Turning
        m_input_kc[(int)CCInput.TURN_LEFT] = KeyCode.LeftArrow;
        m_input_kc[(int)CCInput.TURN_RIGHT] = KeyCode.RightArrow;
        m_input_kc[(int)CCInput.TURN_DOWN] = KeyCode.DownArrow;
        m_input_kc[(int)CCInput.TURN_UP] = KeyCode.UpArrow;
        // Weapon select
        m_input_kc[(int)CCInput.SWITCH_WEAPON] = KeyCode.Alpha1;
        // Menu buttons
        m_input_kc[(int)CCInput.MENU_LEFT] = KeyCode.LeftArrow;
        m_input_kc[(int)CCInput.MENU_RIGHT] = KeyCode.RightArrow;
        m_input_kc[(int)CCInput.MENU_UP] = KeyCode.UpArrow;
        m_input_kc[(int)CCInput.MENU_DOWN] = KeyCode.DownArrow;
            m_input_kc[(int)CCInput.MENU_SELECT] = KeyCode.Return;
            m_input_kc_alt[(int)CCInput.MENU_SELECT] = KeyCode.Mouse0;
        m_input_kc[(int)CCInput.MENU_BACK] = KeyCode.Escape;
        m_input_kc[(int)CCInput.PAUSE] = KeyCode.Escape;
            m_input_kc_alt[(int)CCInput.PAUSE] = KeyCode.Pause;
    }

    /// <summary>
    /// Swaps the up and down turn bindings in all four slots, so calling it twice restores the
    /// original layout.
    /// </summary>
    public static void InvertAllY()
    {
        KeyCode temp = m_input_kc[(int)CCInput.TURN_UP];
        m_input_kc[(int)CCInput.TURN_UP] = m_input_kc[(int)CCInput.TURN_DOWN];
        m_input_kc[(int)CCInput.TURN_DOWN] = temp;

        temp = m_input_kc_alt[(int)CCInput.TURN_UP];
        m_input_kc_alt[(int)CCInput.TURN_UP] = m_input_kc_alt[(int)CCInput.TURN_DOWN];
        m_input_kc_alt[(int)CCInput.TURN_DOWN] = temp;

        // A scratch copy holds TURN_UP's binding while TURN_DOWN's is copied over it.
        RWInput rwi = new RWInput();
        rwi.Copy(m_input_joy[(int)CCInput.TURN_UP]);
        m_input_joy[(int)CCInput.TURN_UP].Copy(m_input_joy[(int)CCInput.TURN_DOWN]);
        m_input_joy[(int)CCInput.TURN_DOWN].Copy(rwi);

        rwi.Copy(m_input_joy_alt[(int)CCInput.TURN_UP]);
        m_input_joy_alt[(int)CCInput.TURN_UP].Copy(m_input_joy_alt[(int)CCInput.TURN_DOWN]);
        m_input_joy_alt[(int)CCInput.TURN_DOWN].Copy(rwi);
    }

    public static void ResetControlJoy(int idx)
    {
        m_input_joy[idx].Clear();
        m_input_joy_alt[idx].Clear();
    }

    public static void ResetControlKB(int idx)
    {
        m_input_kc[idx] = KeyCode.None;
        m_input_kc_alt[idx] = KeyCode.None;
    }

    /// <summary>
    /// Turns the enum name into display text by replacing underscores, e.g. MOVE_FORE becomes "MOVE
    /// FORE".
    /// </summary>
    public static string GetInputName(CCInput cc)
    {
        string str = "";
        switch (cc)
        {
            default:
                {
                    str = cc.ToString();
                }
                break;
        }
        str = str.Replace('_', ' ');
        return str;
    }

    /// <summary>
    /// Empty text for an unbound key, fixed names for the wheel pseudo codes, and the enum name for
    /// anything else.
    /// </summary>
    public static string GetKeyCodeName(KeyCode kc)
    {
        switch (kc)
        {
            default:
                {
                    return kc.ToString();
                }
            case KeyCode.None:
                {
                    return string.Empty;
                }
            case (KeyCode)MOUSE_WHEEL_POS:
                {
                    return "MouseWheelPos";
                }
            case (KeyCode)MOUSE_WHEEL_NEG:
                {
                    return "MouseWheelNeg";
                }
        }
    }

    public static string GetInputControlName(RWInput rwi)
    {
        return rwi.GetName();
    }

    /// <summary>
    /// Polled while waiting for a key to bind: returns true and stores m_captured_input on the
    /// first key, mouse button or wheel movement found this frame. Returns false while Escape is
    /// held, even if another key went down.
    /// </summary>
    public static bool DetectKBType()
    {
        if (Input.GetKey(KeyCode.Escape))
        {
            // Escape key cancels any key input
            return false;
        }

        // Codes are scanned upward from 8 to 329 and the lowest one pressed this frame wins; the
        // wheel is only checked when no key went down.
        for (int i = 8; i <= 329; ++i)
        {
            if (Input.GetKeyDown((KeyCode)i))
            {
                m_captured_input = (KeyCode)i;
                return true;
            }
        }

        if (Input.GetAxis("Mouse ScrollWheel") > 0f)
        {
            m_captured_input = (KeyCode)MOUSE_WHEEL_POS;
            return true;
        }
        if (Input.GetAxis("Mouse ScrollWheel") < 0f)
        {
            m_captured_input = (KeyCode)MOUSE_WHEEL_NEG;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the first joystick input that began this frame, scanning joysticks in list order
    /// and, for each, axes before buttons. An axis counts only when it crosses AXIS_MIN this frame:
    /// moving from 0.5 to 0.8 is captured, staying at 0.9 is not. The controller index is the
    /// joystick's position in the joysticks list.
    /// </summary>
    public static RWInput DetectButtonOrAxis()
    {
        RWInput rwi = new RWInput();
        rwi.Clear();

        int controller_idx = 0;
        foreach (Joystick c in joysticks)
        {
            for (int j = 0; j < c.axisCount; j++)
            {
                if (c.GetAxis(j) > AXIS_MIN && c.GetAxisPrev(j) < AXIS_MIN)
                {
                    rwi.SetAxis(controller_idx, j, true);
                    return rwi;
                }
                else if (c.GetAxis(j) < -AXIS_MIN && c.GetAxisPrev(j) > -AXIS_MIN)
                {
                    rwi.SetAxis(controller_idx, j, false);
                    return rwi;
                }
            }
            for (int j = 0; j < c.buttonCount; j++)
            {
                if (c.GetButtonDown(j))
                {
                    rwi.SetButton(controller_idx, j);
                    return rwi;
                }
            }

            controller_idx++;
        }

        // Nothing was moved or pressed; the input stays clear
        return rwi;
    }

    /// <summary>
    /// Runs once per frame: updates every action's counter, then handles auto-repeat for the four
    /// menu directions.
    /// </summary>
    public static void UpdateDevice()
    {
        for (CCInput i = 0; i < CCInput.NUM; ++i)
        {
            UpdateKey(i);
        }
        if (RUtility.FRAMETIME_UI > 0f)
        {
            // At 60 fps (frame time about 0.0167 s) a 0.3 s ramp gives 18 frames; if the frame
            // time is not positive the previous value is kept.
            menu_repeat_timer = MENU_REPEAT_RAMP / RUtility.FRAMETIME_UI;     // Repeat time in terms of current framerate
        }
        bool repeat_ramp_reset = true;
        for (CCInput i = CCInput.MENU_UP; i <= CCInput.MENU_RIGHT; ++i)
        {
            if (m_input_count[(int)i] > 0)
            {
                repeat_ramp_reset = false;
            }
            // Continue menu input for the next update
            if (m_input_count[(int)i] >= (int)menu_repeat_timer)
            {
                // Resetting a held direction to 0 makes the next UpdateKey set it to 1, so
                // JustPressed and JustPressedMenuDirection fire again; each repeat also shortens
                // the ramp.
                m_input_count[(int)i] = 0;
                MENU_REPEAT_RAMP = Mathf.Max(0.1f, MENU_REPEAT_RAMP * MENU_REPEAT_DECAY);
            }
        }
        // With no menu direction held the ramp goes back to 0.33 s.
        if (repeat_ramp_reset)
        {
            MENU_REPEAT_RAMP = 0.33f;
        }
    }

    /// <summary>
    /// Sources are tried in the order key, alternate key, joystick, alternate joystick, and the
    /// first one active counts; a joystick value above 0.5 counts as pressed. From idle, holding
    /// for three frames gives 1, 2, 3, then -1 on the release frame and 0 after that.
    /// </summary>
    public static void UpdateKey(CCInput cc_type)
    {
        bool increment = false;

        if (CanUseKBControl(cc_type) && GetKeyInput(cc_type))
        {
            increment = true;
        }
        else if (CanUseKBControlAlt(cc_type) && GetKeyInputAlt(cc_type))
        {
            increment = true;
        }
        else if (m_input_joy[(int)cc_type].IsValid() && m_input_joy[(int)cc_type].Value() > 0.5f)
        {
            increment = true;
        }
        else if (m_input_joy_alt[(int)cc_type].IsValid() && m_input_joy_alt[(int)cc_type].Value() > 0.5f)
        {
            increment = true;
        }

        if (increment)
        {
            m_input_count[(int)cc_type]++;
        }
        else if (m_input_count[(int)cc_type] > 0)
        {
            m_input_count[(int)cc_type] = -1;
        }
        else
        {
            m_input_count[(int)cc_type] = 0;
        }
    }

    /// <summary>
    /// Wheel pseudo codes read the sign of the scroll axis this frame, so they count as held only
    /// while scrolling; any other code goes to Input.GetKey.
    /// </summary>
    public static bool GetKeyInput(CCInput cc_type)
    {
        if (m_input_kc[(int)cc_type] == (KeyCode)MOUSE_WHEEL_POS || m_input_kc[(int)cc_type] == (KeyCode)MOUSE_WHEEL_NEG)
        {
            // Mouse-Wheel Input
            if (m_input_kc[(int)cc_type] == (KeyCode)MOUSE_WHEEL_POS)
            {
                return Input.GetAxis("Mouse ScrollWheel") > 0f;
            }
            else
            {
                return Input.GetAxis("Mouse ScrollWheel") < 0f;
            }
        }
        else
        {
            return Input.GetKey(m_input_kc[(int)cc_type]);
        }
    }

    /// <summary>
    /// Same as GetKeyInput for the alternate key slot.
    /// </summary>
    public static bool GetKeyInputAlt(CCInput cc_type)
    {
        if (m_input_kc_alt[(int)cc_type] == (KeyCode)MOUSE_WHEEL_POS || m_input_kc_alt[(int)cc_type] == (KeyCode)MOUSE_WHEEL_NEG)
        {
            // Mouse-Wheel Input
            if (m_input_kc_alt[(int)cc_type] == (KeyCode)MOUSE_WHEEL_POS)
            {
                return Input.GetAxis("Mouse ScrollWheel") > 0f;
            }
            else
            {
                return Input.GetAxis("Mouse ScrollWheel") < 0f;
            }
        }
        else
        {
            return Input.GetKey(m_input_kc_alt[(int)cc_type]);
        }
    }

    /// <summary>
    /// Mouse buttons on main inputs obey the mouse option. Menu slots (MENU_UP and above) ignore
    /// it, so Mouse0 still selects in menus with the mouse turned off.
    /// </summary>
    public static bool CanUseKBControl(CCInput cc_type)
    {
        if ((int)cc_type < (int)CCInput.MENU_UP)
        {
            if (m_input_kc[(int)cc_type] == KeyCode.Mouse0 || m_input_kc[(int)cc_type] == KeyCode.Mouse1 || m_input_kc[(int)cc_type] == KeyCode.Mouse2)
            {
                return Overload.StateManager.opt_use_mouse > 0;
            }
        }
        return m_input_kc[(int)cc_type] != KeyCode.None;
    }

    /// <summary>
    /// Same rule as CanUseKBControl for the alternate key slot; only Mouse0 to Mouse2 are gated, so
    /// Mouse4 on a game action still works with the mouse option off.
    /// </summary>
    public static bool CanUseKBControlAlt(CCInput cc_type)
    {
        if ((int)cc_type < (int)CCInput.MENU_UP)
        {
            if (m_input_kc_alt[(int)cc_type] == KeyCode.Mouse0 || m_input_kc_alt[(int)cc_type] == KeyCode.Mouse1 || m_input_kc_alt[(int)cc_type] == KeyCode.Mouse2)
            {
                return Overload.StateManager.opt_use_mouse > 0;
            }
        }
        return m_input_kc_alt[(int)cc_type] != KeyCode.None;
    }

    /// <summary>
    /// These counter tests are valid only after UpdateDevice has run this frame; JustPressed is
    /// true on the first held frame and, for menu directions, on each auto-repeat.
    /// </summary>
    public static bool JustPressed(CCInput cc_type)
    {
        return m_input_count[(int)cc_type] == 1;
    }

    public static bool IsPressed(CCInput cc_type)
    {
        return m_input_count[(int)cc_type] >= 1;
    }

    public static bool JustReleased(CCInput cc_type)
    {
        return m_input_count[(int)cc_type] == -1;
    }

    /// <summary>
    /// True when any menu direction is on its first held frame, which includes each auto-repeat.
    /// </summary>
    public static bool JustPressedMenuDirection()
    {
        if (m_input_count[(int)CCInput.MENU_LEFT] == 1)
        {
            return true;
        }
        if (m_input_count[(int)CCInput.MENU_RIGHT] == 1)
        {
            return true;
        }
        if (m_input_count[(int)CCInput.MENU_UP] == 1)
        {
            return true;
        }
        if (m_input_count[(int)CCInput.MENU_DOWN] == 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// y comes from AnalogValue(MENU_UP, MENU_DOWN), so up is negative and down positive; x stays 0
    /// when StateManager.option_dir is set.
    /// </summary>
    public static Vector2 MenuDirection()
    {
        Vector2 rel = Vector2.zero;
        if (!Overload.StateManager.option_dir)     // Check global option if horizontal menu input is used
        {
            rel.x = AnalogValue(CCInput.MENU_LEFT, CCInput.MENU_RIGHT);
        }
        rel.y = AnalogValue(CCInput.MENU_UP, CCInput.MENU_DOWN);

        return rel;
    }

    /// <summary>
    /// Combines both directions into one value in -1..1. Joystick inputs are deadzoned, negated for
    /// cc_neg, and the one with the largest magnitude is kept; alternate joystick slots are read
    /// only when that side's primary binding is valid. A held key then overrides with -1 or 1, the
    /// positive key winning if both are held, and alternate keys are checked only when the primary
    /// key is bound.
    /// </summary>
    public static float AnalogValue(CCInput cc_neg, CCInput cc_pos)
    {
        float f_val = 0f;
        if (m_input_joy[(int)cc_neg].IsValid())
        {
            f_val = GreaterMagnitude(-Deadzoned(m_input_joy[(int)cc_neg].Value()), f_val);
            f_val = GreaterMagnitude(-Deadzoned(m_input_joy_alt[(int)cc_neg].Value()), f_val);
        }
        if (m_input_joy[(int)cc_pos].IsValid())
        {
            f_val = GreaterMagnitude(Deadzoned(m_input_joy[(int)cc_pos].Value()), f_val);
            f_val = GreaterMagnitude(Deadzoned(m_input_joy_alt[(int)cc_pos].Value()), f_val);
        }
        if (m_input_kc[(int)cc_neg] != KeyCode.None)
        {
            if (Input.GetKey(m_input_kc[(int)cc_neg]) || Input.GetKey(m_input_kc_alt[(int)cc_neg]))
            {
                f_val = -1f;
            }
        }
        if (m_input_kc[(int)cc_pos] != KeyCode.None)
        {
            if (Input.GetKey(m_input_kc[(int)cc_pos]) || Input.GetKey(m_input_kc_alt[(int)cc_pos]))
            {
                f_val = 1f;
            }
        }
        return f_val;
    }

    /// <summary>
    /// Maps [dz, 1] onto [0, 1] and anything below dz to 0; with dz 0.30, an input of 0.65 gives
    /// 0.35 / 0.70 = 0.5.
    /// </summary>
    public static float Deadzoned(float val)
    {
        return (Mathf.Max(0, val - DEADZONE_ADDITIONAL[Overload.StateManager.opt_deadzone]) / (1f - DEADZONE_ADDITIONAL[Overload.StateManager.opt_deadzone]));
    }

    // Checks if a joystick is "slammed", or expressed completely on one axis
    // (or the other, it checks both)
    public static bool JoyStickMaxMove()
    {
        float up = m_input_joy[(int)CCInput.MOVE_FORE].Value();
        float down = m_input_joy[(int)CCInput.MOVE_BACK].Value();
        float left = m_input_joy[(int)CCInput.MOVE_LEFT].Value();
        float right = m_input_joy[(int)CCInput.MOVE_RIGHT].Value();
        // Takes the larger of each opposing pair of raw, not deadzoned, values and tests the
        // squared length: full forward gives 1, and 0.7 on both axes gives 0.98, both above 0.95.
        Vector2 dir = Mathf.Max(up, down) * Vector2.up + Mathf.Max(left, right) * Vector2.right;
        return dir.sqrMagnitude > 0.95f;
    }
    /// <summary>
    /// Same test as JoyStickMaxMove for the four turn bindings.
    /// </summary>
    public static bool JoyStickMaxTurn()
    {
        float up = m_input_joy[(int)CCInput.TURN_UP].Value();
        float down = m_input_joy[(int)CCInput.TURN_DOWN].Value();
        float left = m_input_joy[(int)CCInput.TURN_LEFT].Value();
        float right = m_input_joy[(int)CCInput.TURN_RIGHT].Value();
        Vector2 dir = Mathf.Max(up, down) * Vector2.up + Mathf.Max(left, right) * Vector2.right;
        return dir.sqrMagnitude > 0.95f;
    }

    /// <summary>
    /// On equal magnitudes f2 is returned, so AnalogValue keeps its current value on a tie.
    /// </summary>
    public static float GreaterMagnitude(float f1, float f2)
    {
        return (Mathf.Abs(f1) > Mathf.Abs(f2) ? f1 : f2);
    }

    /// <summary>
    /// Scales the mouse delta by 5, flips y, and clamps each axis to ±100; a delta of 0.4 on Mouse
    /// X gives 2. Movement whose squared length after scaling is at or below 0.001 returns zero.
    /// </summary>
    public static Vector2 MouseAim()
    {
        Vector2 diff = Vector2.right * Input.GetAxis("Mouse X") + Vector2.up * Input.GetAxis("Mouse Y");
        diff *= 5f;
        diff.y *= -1f;
        if (diff.sqrMagnitude > 0.001f)
        {
            diff.x = Mathf.Clamp(diff.x, -100f, 100f);
            diff.y = Mathf.Clamp(diff.y, -100f, 100f);
            return diff;
        }
        else
        {
            return Vector2.zero;
        }
    }

    public static void SaveControlData()
    {
        WriteControlData();
    }

    /// <summary>
    /// Overwrites the file with the key line, then 11 lines per action: its enum name, four lines
    /// for each joystick slot, and the two key codes as integers.
    /// </summary>
    public static void WriteControlData()
    {
            StreamWriter sw = new StreamWriter(CONFIG_FILENAME);
            sw.WriteLine(CONFIG_KEY);
            for (int j = 0; j < (int)CCInput.NUM; j++)
            {
                sw.WriteLine(((CCInput)j).ToString());

                WriteRWI(sw, m_input_joy[j]);
                WriteRWI(sw, m_input_joy_alt[j]);

                sw.WriteLine(((int)m_input_kc[j]).ToString());
                sw.WriteLine(((int)m_input_kc_alt[j]).ToString());
            }
            sw.Close();
    }

    /// <summary>
    /// Field order here must match ReadRWI and ReadRWIAlt.
    /// </summary>
    public static void WriteRWI(StreamWriter w, RWInput rwi)
    {
        w.WriteLine(rwi.joystick.ToString());
        w.WriteLine(rwi.button.ToString());
        w.WriteLine(rwi.axis.ToString());
        w.WriteLine(rwi.axis_pos.ToString());
    }

    /// <summary>
    /// Entries are matched by enum name, so their order in the file may vary, but each name must be
    /// followed by its ten value lines. Any parse or read failure is logged and stops reading,
    /// leaving entries already read in place and the rest at their previous values.
    /// </summary>
    public static void ReadControlData()
    {
        if (File.Exists(CONFIG_FILENAME))
        {
            StreamReader sr = new StreamReader(CONFIG_FILENAME);
            try
            {
                String line = sr.ReadLine();
                if (line == CONFIG_KEY)
                {
                    for (int i = 0; i < (int)CCInput.NUM; i++)
                    {
                        line = sr.ReadLine();
                        CCInput idx = (CCInput)Enum.Parse(typeof(CCInput), line);
                        if (idx != CCInput.NUM)
                        {
                            ReadRWI(sr, (int)idx);
                            ReadRWIAlt(sr, (int)idx);

                            m_input_kc[(int)idx] = (KeyCode)Int32.Parse(sr.ReadLine());
                            m_input_kc_alt[(int)idx] = (KeyCode)Int32.Parse(sr.ReadLine());
                        }
                    }
                }
                else
                {
                    Debug.Log("Config save file has an incorrect key");
                }
            }
            catch
            {
                Debug.Log("Config save file had an error while reading");
            }
            finally
            {
                sr.Close();
            }
        }
        else
        {
            Debug.Log("Config save file does not exist");
        }
    }

    /// <summary>
    /// Reads four lines, in the order WriteRWI writes them, into the primary joystick slot.
    /// </summary>
    public static void ReadRWI(StreamReader sr, int rw_idx)
    {
        m_input_joy[rw_idx].joystick = Int32.Parse(sr.ReadLine());
        m_input_joy[rw_idx].button = Int32.Parse(sr.ReadLine());
        m_input_joy[rw_idx].axis = Int32.Parse(sr.ReadLine());
        m_input_joy[rw_idx].axis_pos = Boolean.Parse(sr.ReadLine());
    }

    public static void ReadRWIAlt(StreamReader sr, int rw_idx)
    {
        m_input_joy_alt[rw_idx].joystick = Int32.Parse(sr.ReadLine());
        m_input_joy_alt[rw_idx].button = Int32.Parse(sr.ReadLine());
        m_input_joy_alt[rw_idx].axis = Int32.Parse(sr.ReadLine());
        m_input_joy_alt[rw_idx].axis_pos = Boolean.Parse(sr.ReadLine());
    }
}
}
