/*
 * Defines camera-shake presets, the per-frame evaluation of a playing shake, and joystick input
 * bindings. StartShake copies a CameraShakePreset into ActiveCameraShake's own m_csp and folds the
 * intensity and timer modifiers into it. Each CalculateShake call then advances the timer. It adds
 * noise, spike and wave offsets into the camera vector and linear and drift offsets into the
 * player vector, and raises the two rumble values. Once no channel is still inside its time
 * window, it sets m_done_playing. RWInput, separately, binds either a joystick button or one
 * direction of a joystick axis, and reads, names and compares that binding.
 */
namespace Overload
{
    /// <summary>
    /// Holds the parameters for each shake channel: noise, spike, wave, linear, drift, and left and
    /// right rumble. Each ShakeProps carries per-axis yaw, pitch and roll weights plus a falloff
    /// type and falloff time.
    /// </summary>
    public class CameraShakePreset
    {
        public float m_noise;
        public float m_noise_spike_dur;
        public float m_noise_spike_str;
        public ShakeProps m_noise_props;
        public float m_wave_str;
        public float m_wave_freq;
        public float m_wave_random;
        public ShakeProps m_wave_props;
        public float m_linear;
        public ShakeProps m_linear_props;
        public float m_drift;
        public ShakeProps m_drift_props;
        public float m_vibrate_left_str;
        public float m_vibrate_left_falloff;
        public float m_vibrate_left_time;
        public float m_vibrate_right_str;
        public float m_vibrate_right_falloff;
        public float m_vibrate_right_time;

        /// <summary>
        /// Allocates the four ShakeProps up front because Copy writes into them field by field
        /// instead of replacing them.
        /// </summary>
        public CameraShakePreset()
        {
            m_noise_props = new ShakeProps();
            m_wave_props = new ShakeProps();
            m_linear_props = new ShakeProps();
            m_drift_props = new ShakeProps();
        }

        /// <summary>
        /// Copies values into this instance's own ShakeProps rather than taking src's objects, so
        /// the scaling done in StartShake changes only this copy and leaves the caller's preset as
        /// it was.
        /// </summary>
        public void Copy(CameraShakePreset src)
        {
            m_noise = src.m_noise;
            m_noise_spike_dur = src.m_noise_spike_dur;
            m_noise_spike_str = src.m_noise_spike_str;
            m_noise_props.falloff_type = src.m_noise_props.falloff_type;
            m_noise_props.falloff_time = src.m_noise_props.falloff_time;
            m_noise_props.yaw = src.m_noise_props.yaw;
            m_noise_props.pitch = src.m_noise_props.pitch;
            m_noise_props.roll = src.m_noise_props.roll;

            m_wave_str = src.m_wave_str;
            m_wave_freq = src.m_wave_freq;
            m_wave_random = src.m_wave_random;
            m_wave_props.falloff_type = src.m_wave_props.falloff_type;
            m_wave_props.falloff_time = src.m_wave_props.falloff_time;
            m_wave_props.yaw = src.m_wave_props.yaw;
            m_wave_props.pitch = src.m_wave_props.pitch;
            m_wave_props.roll = src.m_wave_props.roll;

            m_linear = src.m_linear;
            m_linear_props.falloff_type = src.m_linear_props.falloff_type;
            m_linear_props.falloff_time = src.m_linear_props.falloff_time;
            m_linear_props.yaw = src.m_linear_props.yaw;
            m_linear_props.pitch = src.m_linear_props.pitch;
            m_linear_props.roll = src.m_linear_props.roll;

            m_drift = src.m_drift;
            m_drift_props.falloff_type = src.m_drift_props.falloff_type;
            m_drift_props.falloff_time = src.m_drift_props.falloff_time;
            m_drift_props.yaw = src.m_drift_props.yaw;
            m_drift_props.pitch = src.m_drift_props.pitch;
            m_drift_props.roll = src.m_drift_props.roll;

            m_vibrate_left_str = src.m_vibrate_left_str;
            m_vibrate_left_falloff = src.m_vibrate_left_falloff;
            m_vibrate_left_time = src.m_vibrate_left_time;
            m_vibrate_right_str = src.m_vibrate_right_str;
            m_vibrate_right_falloff = src.m_vibrate_right_falloff;
            m_vibrate_right_time = src.m_vibrate_right_time;

        }
    }

    /// <summary>
    /// One playing instance of a preset, which owns a scaled private copy in m_csp. Call StartShake
    /// first, then call CalculateShake once per frame until m_done_playing turns true.
    /// </summary>
    public class ActiveCameraShake
    {
        //Different shake types, so they can be applied to different aspects (camera/player) and kept independent of each other
        public const float LINEAR_MULTIPLIER    = 5.0f;
        /// <summary>
        /// Weight of the previous frame's drift in the blend. With prev x 1.0 and new x 0.5, the
        /// result is 0.6 + 0.2 = 0.8, so drift changes gradually.
        /// </summary>
        public const float PREV_DRIFT_FACTOR    = 0.6f;

        /// <summary>
        /// Time since StartShake, advanced by one RUtility.FRAMETIME_GAME per CalculateShake call.
        /// </summary>
        public float m_timer;
        /// <summary>
        /// Random phase offset in [0, m_wave_random] that is added to the timer inside the wave's
        /// sine.
        /// </summary>
        public float m_random_wave;
        /// <summary>
        /// True from construction until StartShake, and set true again by CalculateShake when every
        /// channel has ended.
        /// </summary>
        public bool m_done_playing;
        /// <summary>
        /// Last blended drift, zeroed by StartShake and read back on the next drift frame.
        /// </summary>
        public UnityEngine.Vector3 m_prev_drift;
        public CameraShakePreset m_csp;

        /// <summary>
        /// Starts idle: marked done, with an empty preset copy.
        /// </summary>
        public ActiveCameraShake()
        {
            m_csp = new CameraShakePreset();
            m_timer = 0f;
            m_done_playing = true;
        }

        //The shake preset to mimic, and the intensity/timer multipliers for this particular shake
        public void StartShake(CameraShakePreset preset, float intensity_mod, float timer_mod)
        {
            // Copies first so that all the scaling below applies to m_csp and never to the
            // caller's preset.
            m_csp.Copy(preset);

            // Folds channel strength and intensity_mod into absolute per-axis amplitudes; for
            // example, yaw 0.5 with m_noise 2 and intensity 1.5 gives 1.5. CalculateShake then
            // uses these props directly, and m_noise, m_wave_str, m_linear and m_drift only act as
            // greater-than-zero gates.
            m_csp.m_noise_props.yaw = m_csp.m_noise_props.yaw * m_csp.m_noise * intensity_mod;
            m_csp.m_noise_props.pitch = m_csp.m_noise_props.pitch * m_csp.m_noise * intensity_mod;
            m_csp.m_noise_props.roll = m_csp.m_noise_props.roll * m_csp.m_noise * intensity_mod;
            m_csp.m_noise_props.falloff_time = m_csp.m_noise_props.falloff_time * timer_mod;

            m_csp.m_wave_props.yaw = m_csp.m_wave_props.yaw * m_csp.m_wave_str * intensity_mod;
            m_csp.m_wave_props.pitch = m_csp.m_wave_props.pitch * m_csp.m_wave_str * intensity_mod;
            m_csp.m_wave_props.roll = m_csp.m_wave_props.roll * m_csp.m_wave_str * intensity_mod;
            m_csp.m_wave_props.falloff_time = m_csp.m_wave_props.falloff_time * timer_mod;

            m_csp.m_linear_props.yaw = m_csp.m_linear_props.yaw * m_csp.m_linear * intensity_mod;
            m_csp.m_linear_props.pitch = m_csp.m_linear_props.pitch * m_csp.m_linear * intensity_mod;
            m_csp.m_linear_props.roll = m_csp.m_linear_props.roll * m_csp.m_linear * intensity_mod;
            m_csp.m_linear_props.falloff_time = m_csp.m_linear_props.falloff_time * timer_mod;

            m_csp.m_drift_props.yaw = m_csp.m_drift_props.yaw * m_csp.m_drift * intensity_mod;
            m_csp.m_drift_props.pitch = m_csp.m_drift_props.pitch * m_csp.m_drift * intensity_mod;
            m_csp.m_drift_props.roll = m_csp.m_drift_props.roll * m_csp.m_drift * intensity_mod;
            m_csp.m_drift_props.falloff_time = m_csp.m_drift_props.falloff_time * timer_mod;

            // Rumble strength and duration are scaled directly, while the falloff values stay as
            // exponents and are not scaled.
            m_csp.m_vibrate_left_str = m_csp.m_vibrate_left_str * intensity_mod;
            m_csp.m_vibrate_left_time = m_csp.m_vibrate_left_time * timer_mod;
            m_csp.m_vibrate_right_str = m_csp.m_vibrate_right_str * intensity_mod;
            m_csp.m_vibrate_right_time = m_csp.m_vibrate_right_time * timer_mod;

            // The phase is picked once per StartShake, not per frame.
            m_random_wave = UnityEngine.Random.Range(0f, m_csp.m_wave_random);

            // Resets the per-run state so a reused instance restarts cleanly.
            m_timer = 0;
            m_prev_drift = UnityEngine.Vector3.zero;
            m_done_playing = false;
        }

        /// <summary>
        /// Contributions are added with += into camera_shake and player_shake, so several shakes
        /// can sum into one vector, while rumble keeps the maximum. A channel is active only while
        /// pct_time &lt;= 1 and its strength is positive.
        /// </summary>
        public void CalculateShake(ref UnityEngine.Vector3 camera_shake, ref UnityEngine.Vector3 player_shake, ref float vibrate_left, ref float vibrate_right)
        {
            // The timer advances before sampling, so the first frame is evaluated at one frame
            // time, not at zero.
            m_timer += RUtility.FRAMETIME_GAME;

            //keep track of shakes still in play
            bool still_playing = false;

            //noise
            UnityEngine.Vector2 unit_vector = RUtility.RandomUnitVector() * UnityEngine.Random.Range(0f, 1f);
            // The unit vector scaled by a random length in [0, 1] gives yaw and pitch a random
            // point within the unit disk, and roll gets its own value in [-1, 1].
            float random_roll = UnityEngine.Random.Range(-1f, 1f);

            // Elapsed fraction of the falloff window; a timer of 0.25 against a falloff time of
            // 0.5 gives 0.5, which is a factor of 0.5 under LINEAR.
            float pct_time = m_timer / m_csp.m_noise_props.falloff_time;
            if (pct_time <= 1f && m_csp.m_noise > 0f)
            {
                still_playing = true;
                float mod = GetFalloffFactor(m_csp.m_noise_props.falloff_type, pct_time);
                camera_shake.x += mod * m_csp.m_noise_props.yaw * unit_vector.x;
                camera_shake.y += mod * m_csp.m_noise_props.pitch * unit_vector.y;
                camera_shake.z += mod * m_csp.m_noise_props.roll * random_roll;
            }

            //noise spike
            pct_time = m_timer / (m_csp.m_noise_props.falloff_time * m_csp.m_noise_spike_dur);
            // The spike lasts falloff_time times m_noise_spike_dur, so 1.0 × 0.2 ends it at 0.2.
            // It draws fresh random values, always fades linearly, and reuses the scaled noise
            // amplitudes multiplied by m_noise_spike_str.
            unit_vector = RUtility.RandomUnitVector() * UnityEngine.Random.Range(0f, 1f);
            random_roll = UnityEngine.Random.Range(-1f, 1f);
            if (pct_time <= 1f && m_csp.m_noise_spike_str > 0f)
            {
                still_playing = true;
                float mod = GetFalloffFactor(FallOffType.LINEAR, pct_time) * m_csp.m_noise_spike_str;
                camera_shake.x += mod * m_csp.m_noise_props.yaw * unit_vector.x;
                camera_shake.y += mod * m_csp.m_noise_props.pitch * unit_vector.y;
                camera_shake.z += mod * m_csp.m_noise_props.roll * random_roll;
            }

            //wave
            float wave_pos = UnityEngine.Mathf.Sin((m_random_wave + m_timer) * m_csp.m_wave_freq * 2f * UnityEngine.Mathf.PI);
            // The wave sample computed just above, sin(2π·freq·(phase + t)), drives all three axes
            // with the same value, so they swing together.
            pct_time = m_timer / m_csp.m_wave_props.falloff_time;
            if (pct_time <= 1f && m_csp.m_wave_str > 0f)
            {
                still_playing = true;
                float mod = GetFalloffFactor(m_csp.m_wave_props.falloff_type, pct_time);
                camera_shake.x += mod * m_csp.m_wave_props.yaw * wave_pos;
                camera_shake.y += mod * m_csp.m_wave_props.pitch * wave_pos;
                camera_shake.z += mod * m_csp.m_wave_props.roll * wave_pos;
            }

            //linear (affects player only)
            pct_time = m_timer / m_csp.m_linear_props.falloff_time;
            // Unlike the other channels, linear draws no random values and pushes the player along
            // fixed yaw, pitch and roll amplitudes as they fade out.
            if (pct_time <= 1f && m_csp.m_linear > 0f)
            {
                still_playing = true;
                float mod = GetFalloffFactor(m_csp.m_linear_props.falloff_type, pct_time);
                // Turns the factor into a per-frame step: if FRAMETIME_GAME were 0.02, a factor of
                // 1 would become 0.1 times each amplitude.
                mod *= RUtility.FRAMETIME_GAME * LINEAR_MULTIPLIER;
                player_shake.x += mod * m_csp.m_linear_props.yaw;
                player_shake.y += mod * m_csp.m_linear_props.pitch;
                player_shake.z += mod * m_csp.m_linear_props.roll;
            }

            //drift (affects player only)
            unit_vector = RUtility.RandomUnitVector() * UnityEngine.Random.Range(0f, 1f);
            // Random values are drawn every frame, whether or not drift is still active.
            random_roll = UnityEngine.Random.Range(-1f, 1f);
            pct_time = m_timer / m_csp.m_drift_props.falloff_time;
            // Drift is built in a separate vector so that only the blended result is added into
            // player_shake.
            if (pct_time <= 1f && m_csp.m_drift > 0f)
            {
                //making a copy here to keep code thats referencing player_shake from getting dirtied up
                UnityEngine.Vector3 drift_shake = UnityEngine.Vector3.zero;

                still_playing = true;
                float mod = GetFalloffFactor(m_csp.m_drift_props.falloff_type, pct_time);
                drift_shake.x += mod * m_csp.m_drift_props.yaw * unit_vector.x;
                drift_shake.y += mod * m_csp.m_drift_props.pitch * unit_vector.y;
                drift_shake.z += mod * m_csp.m_drift_props.roll * random_roll;

                //Blend in drift with the drift from previous frame
                drift_shake = m_prev_drift * PREV_DRIFT_FACTOR + drift_shake * (1f - PREV_DRIFT_FACTOR);
                // Updated only while drift is active; StartShake zeroes it for the next run.
                m_prev_drift = drift_shake; //Keep track of this frame's drift for next frame
                player_shake += drift_shake;
            }

            //rumble left (controller)
            pct_time = m_timer / m_csp.m_vibrate_left_time;
            // The factor is (1 - pct_time) raised to the falloff exponent; pct 0.5 with exponent 2
            // gives 0.25 times the strength. Max keeps the strongest overlapping shake instead of
            // summing.
            if (pct_time <= 1f && m_csp.m_vibrate_left_str > 0f)
            {
                still_playing = true;
                float mod = UnityEngine.Mathf.Pow(1f - pct_time, m_csp.m_vibrate_left_falloff);
                vibrate_left = UnityEngine.Mathf.Max(vibrate_left, mod * m_csp.m_vibrate_left_str);
            }

            //rumble right (controller)
            pct_time = m_timer / m_csp.m_vibrate_right_time;
            // Mirrors the left rumble channel using the right-hand settings.
            if (pct_time <= 1f && m_csp.m_vibrate_right_str > 0f)
            {
                still_playing = true;
                float mod = UnityEngine.Mathf.Pow(1f - pct_time, m_csp.m_vibrate_right_falloff);
                vibrate_right = UnityEngine.Mathf.Max(vibrate_right, mod * m_csp.m_vibrate_right_str);
            }

            // Done only after every channel failed its check on this frame; this method never
            // clears the flag.
            if (!still_playing)
            {
                m_done_playing = true;
            }
        }

        //Fade out
        public float GetFalloffFactor(FallOffType fot, float time_pct)
        {
            // Maps time_pct, running from 0 at the start to 1 at the end, onto a factor from 1
            // down to 0, using the curve selected by fot. Unlisted values fall through default to
            // linear. QUICK2 and QUICK3 square and cube the linear value, so at 0.5 they give 0.25
            // and 0.125.
            float falloff = 0f;
            switch (fot)
            {
                case FallOffType.LINEAR:
                default:
                    falloff = Mathfx.Lerp(1f, 0f, time_pct);
                    break;
                case FallOffType.QUICK:
                    falloff = Mathfx.Sinerp(1f, 0f, time_pct);
                    break;
                case FallOffType.QUICK2:
                    falloff = Mathfx.Lerp(1f, 0f, time_pct);
                    falloff *= falloff;
                    break;
                case FallOffType.QUICK3:
                    falloff = Mathfx.Lerp(1f, 0f, time_pct);
                    falloff *= falloff * falloff;
                    break;
                case FallOffType.SLOW:
                    falloff = Mathfx.Coserp(1f, 0f, time_pct);
                    break;
                case FallOffType.SMOOTH:
                    falloff = Mathfx.Hermite(1f, 0f, time_pct);
                    break;
            }
            return falloff;
        }
    }

    /// <summary>
    /// Binds one joystick button or one direction of one joystick axis, with -1 marking an unset
    /// index.
    /// </summary>
    public struct RWInput
    {
        public int joystick;
        public int button;
        public int axis;
        public bool axis_pos;
        /// <summary>
        /// Four multipliers indexed by StateManager.opt_joy_sensitivity and applied to axis
        /// readings.
        /// </summary>
        public static float[] sens_multiplier = { 1f, 1.25f, 1.65f, 2.2f };

        /// <summary>
        /// Valid only with a joystick index and at least one of button or axis set.
        /// </summary>
        public bool IsValid() { return (joystick > -1 && (button > -1 || axis > -1)); }
        /// <summary>
        /// A button reads 1 or 0 and takes precedence over the axis. An axis reading is scaled and
        /// clamped to [0, 1], and negated for negative bindings, so each binding reports only its
        /// own half; for example, v = -0.5 with axis_pos false and multiplier 1.65 gives 0.825. It
        /// returns 0 when invalid or when the joystick index is beyond Controls.joysticks.
        /// </summary>
        public float Value()
        {
            if (IsValid() && Controls.joysticks.Count > joystick)
            {
                if (button > -1) { return Controls.joysticks[joystick].GetButton(button) ? 1 : 0; }
                else
                {
                    float v = Controls.joysticks[joystick].GetAxis(axis);
                    if (axis_pos) { return UnityEngine.Mathf.Clamp01(v * sens_multiplier[StateManager.opt_joy_sensitivity]); }
                    else { return UnityEngine.Mathf.Clamp01(-v * sens_multiplier[StateManager.opt_joy_sensitivity]); }
                }
            }
            return 0;
        }

        public void Copy(RWInput src)
        {
            joystick = src.joystick;
            button = src.button;
            axis = src.axis;
            axis_pos = src.axis_pos;
        }

        /// <summary>
        /// axis_pos is left unchanged, which has no effect while axis is -1.
        /// </summary>
        public void Clear()
        {
            joystick = -1;
            button = -1;
            axis = -1;
        }

        /// <summary>
        /// Clearing axis ensures Value and GetName take the button path.
        /// </summary>
        public void SetButton(int js, int btn)
        {
            joystick = js;
            button = btn;
            axis = -1;
        }
        public void SetAxis(int js, int axs, bool pos = true)
        {
            joystick = js;
            button = -1;
            axis = axs;
            axis_pos = pos;
        }

        /// <summary>
        /// Produces labels such as "J0 BUTTON 3" or "J1 AXIS 2-", or an empty string when the
        /// binding is invalid.
        /// </summary>
        public string GetName()
        {
            if (IsValid())
            {
                if (button > -1) { return "J" + joystick + " BUTTON " + button; }
                else { return "J" + joystick + " AXIS " + axis + (axis_pos ? "+" : "-"); }
            }
            return string.Empty;
        }

        /// <summary>
        /// Matches on the same joystick plus either the same set button, or the same set axis and
        /// direction. The &gt; -1 checks stop two unset button or axis fields from matching each
        /// other.
        /// </summary>
        public bool Match(RWInput src)
        {
            if (joystick == src.joystick)
            {
                if (button > -1 && button == src.button) { return true; }
                else if (axis > -1 && axis == src.axis && axis_pos == src.axis_pos) { return true; }
            }
            return false;
        }
    }
}
