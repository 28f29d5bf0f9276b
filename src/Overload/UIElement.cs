/*
 * Holds one on-screen UI element and draws it through its UIManager each time Draw is called. Init
 * reuses a pooled element, and Update counts a timed one down until it is marked dead. Draw clears
 * the recorded rows and picks a layout by element type. Menu layouts place titles, text and items
 * with a pen that steps down after each row, and every item registers its id and position in the
 * manager's selection arrays. HUD layouts read live ship and game state instead of using the pen.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Overload
{
	// One pooled UI element (menu, popup, HUD); the UIManager owns MAX_ELEMENTS of them
	public class UIElement
	{
		public UIManager uim;
		public bool m_alive = false;
		public UIElementType m_type;
		public Vector2 m_position;
		public int m_sort;						// lower sort values are drawn first (underneath)
		public string m_message = "";
		public string m_header = "";
		public float m_time;					// seconds left to live; <= 0 at creation means until destroyed
		public List<string> m_rows = new List<string>();	// text drawn by the last Draw: title, then items ("> " marks the selected one)

		Vector2 m_pen;							// where the next row of a menu goes (y down)

		const float TITLE_SCALE = 14f;
		const float ITEM_SCALE = 10f;
		const float TEXT_SCALE = 8f;
		const float SMALL_SCALE = 6f;

		public UIElement(UIManager ui)
		{
			uim = ui;
		}

		/// <summary>
		/// Reinitializes a pooled element in place; clearing m_rows drops text from its previous
		/// use.
		/// </summary>
		public void Init(Vector2 pos, int sort, UIElementType type, string msg, string header, float time)
		{
			m_alive = true;
			m_position = pos;
			m_sort = sort;
			m_type = type;
			m_message = msg;
			m_header = header;
			m_time = time;
			m_rows.Clear();
		}

		public void Update()
		{
			// Timed elements count down in UI time, so they also expire while the game is paused
			if (m_time > 0f)
			{
				// Example: with FRAMETIME_UI at 1/60, a 0.5 second element is marked dead after
				// about 30 updates; float rounding can shift that by one.
				m_time -= RUtility.FRAMETIME_UI;
				if (m_time <= 0f)
				{
					m_alive = false;
				}
			}
		}

		// UIManager.Draw calls this in sort order; menu items also go into the selection list
		public void Draw()
		{
			m_rows.Clear();
			// Menus start 250 units above the element's position; the popup overrides this to
			// start at the position itself.
			m_pen = m_position - Vector2.up * 250f;
			switch (m_type)
			{
			case UIElementType.SIMPLE_POPUP:
				m_pen = m_position;
				if (m_header != "")
					Title(m_header);
				Text(m_message);
				break;
			case UIElementType.TEASER_WARNING:
				Title("PLAYABLE TEASER");
				Text("THIS IS AN EARLY TEASER OF THE GAME");
				Text("WHAT YOU SEE HERE IS NOT FINAL");
				Item(StateManager.BACK_INDEX, "CONTINUE");
				break;
			case UIElementType.MAIN_MENU:
				Title("MAIN MENU");
				// Item ids are what the selection is compared against, not row numbers, so this
				// menu skips ids 1 and 6 to 9 and EXIT has id 10.
				Item(0, "LEVEL SELECT");
				Item(2, "OPTIONS");
				Item(3, "LOAD LEVEL");
				Item(4, "WEB PAGE");
				Item(5, "SEND FEEDBACK");
				Item(10, "EXIT");
				break;
			case UIElementType.LEVEL_SELECT_MENU:
				Title("LEVEL SELECT");
				Item(0, "PRACTICE");
				Item(1, "REACTOR");
				for (int i = 0; i < StateManager.NUM_CHALLENGE_LEVELS; i++)
					Item(2 + i, "CHALLENGE " + StateManager.GetChallengeLevel(i), "BEST " + StateManager.m_challenge_best[i] + " NORMAL, " + StateManager.m_challenge_best_hard[i] + " HARD");
				Item(StateManager.BACK_INDEX, "BACK");
				break;
			case UIElementType.DIFFICULTY_MENU:
				Title("DIFFICULTY");
				Item(0, "EASY");
				Item(1, "NORMAL");
				Item(2, "HARD");
				Item(StateManager.BACK_INDEX, "BACK");
				break;
			case UIElementType.LOAD_LEVEL_MENU:
				Title("LOAD LEVEL");
				if (StateManager.m_available_levels != null)
				{
					// Only the visible page, m_loadlevel_first through m_loadlevel_last inclusive,
					// is listed. Each level's id is offset past BACK_INDEX, so level 0 gets
					// BACK_INDEX + 1 and level 1 gets BACK_INDEX + 2.
					for (int k = Mathf.Max(0, StateManager.m_loadlevel_first); k <= StateManager.m_loadlevel_last; k++)
						Item(StateManager.BACK_INDEX + k + 1, StateManager.m_available_levels[k]);
					// Paging items appear only when there is a page in that direction.
					if (StateManager.m_loadlevel_first > 0)
						Item(1, "PAGE UP");
					if (StateManager.m_loadlevel_last < StateManager.m_available_levels.Length - 1)
						Item(2, "PAGE DOWN");
				}
				// Back here uses id 3 rather than BACK_INDEX.
				Item(3, "BACK");
				break;
			case UIElementType.OPTIONS_MENU:
				Title("OPTIONS");
				Item(0, "CONTROLS");
				Item(1, "GRAPHICS");
				Item(2, "SOUND");
				Item(StateManager.BACK_INDEX, "BACK");
				break;
			case UIElementType.GRAPHICS_MENU:
				Title("GRAPHICS");
				Item(0, "VSYNC", StateManager.GetToggleSetting(StateManager.gfx_vsync));
				Item(1, "TEXTURE QUALITY", StateManager.GetTextureLevel());
				Item(2, "ANISOTROPIC FILTERING", StateManager.GetToggleSetting(StateManager.gfx_ani_filter));
				Item(3, "AMBIENT OCCLUSION", StateManager.GetToggleSetting(StateManager.gfx_ssao));
				Item(4, "ANTI-ALIASING", StateManager.GetToggleSetting(StateManager.gfx_smaa));
				Item(5, "POST EFFECTS", StateManager.GetToggleSetting(StateManager.gfx_post));
				Item(6, "LIGHT SHAFTS", StateManager.GetToggleSetting(StateManager.gfx_light_shafts));
				Item(7, "FIELD OF VIEW", StateManager.GetFOV());
				Item(StateManager.BACK_INDEX, "BACK");
				break;
			case UIElementType.SOUND_MENU:
				Title("SOUND");
				Item(0, "SOUND EFFECTS VOLUME", StateManager.GetSoundFXVolume());
				Item(1, "MUSIC VOLUME", StateManager.GetMusicVolume());
				Item(StateManager.BACK_INDEX, "BACK");
				break;
			case UIElementType.CONTROLS_MENU:
				DrawControlsMenu();
				break;
			case UIElementType.PAUSE_MENU:
			case UIElementType.DEATH_MENU:
				// Pause and death share one layout; the flag only swaps the title and the first
				// item's label.
				bool paused = (m_type == UIElementType.PAUSE_MENU);
				Title(paused ? "PAUSED" : "YOUR SHIP WAS DESTROYED");
				Text("DIFFICULTY: " + StateManager.GetDifficultyLevel());
				Item(0, paused ? "RESUME" : "RETRY");
				Item(1, "OPTIONS");
				Item(10, "QUIT TO MAIN MENU");
				break;
			case UIElementType.UPSELL_MENU:
			case UIElementType.TEASER_COMPLETE_MENU:
				Title(m_type == UIElementType.UPSELL_MENU ? "THANK YOU FOR PLAYING" : "TEASER COMPLETE");
				Item(0, "WEB PAGE");
				Item(1, "SEND FEEDBACK");
				Item(2, "QUIT");
				Item(3, "CHALLENGE MODE");
				Item(StateManager.BACK_INDEX, "BACK");
				break;
			case UIElementType.HUD:
				DrawHUD();
				break;
			case UIElementType.HUD_DAMAGE:
				DrawHUDDamage();
				break;
			}
		}

		// Pages by m_menu_micro_state: main, keyboard/joystick bindings (two columns), mouse, or
		// the prompt while a binding is captured
		void DrawControlsMenu()
		{
			int micro = StateManager.m_menu_micro_state;
			// kb covers both the keyboard page and its capture prompt, so the joystick prompt gets
			// the controller wording.
			bool kb = (micro == (int)ControlsMicroState.KEYBOARD || micro == (int)ControlsMicroState.KEYBOARD_PRESS);
			if (micro == (int)ControlsMicroState.KEYBOARD_PRESS || micro == (int)ControlsMicroState.JOYSTICK_PRESS)
			{
				Title(kb ? "KEYBOARD SETUP" : "CONTROLLER SETUP");
				Text(kb ? "PRESS A KEY FOR" : "PRESS A BUTTON OR MOVE AN AXIS FOR");
				Text(StateManager.control_remap_name + (StateManager.control_remap_alt ? " (ALTERNATE)" : ""));
				Text("ESCAPE CANCELS");
			}
			else if (micro == (int)ControlsMicroState.KEYBOARD || micro == (int)ControlsMicroState.JOYSTICK)
			{
				// The bindings page starts 330 units up instead of 250, to fit one row per input.
				m_pen.y = m_position.y - 330f;
				Title(kb ? "KEYBOARD SETUP" : "CONTROLLER SETUP");
				// After the title's 60-unit step, this leaves the first binding row 35 units below
				// the title.
				m_pen.y -= 25f;
				for (int i = 0; i < (int)CCInput.NUM; i++)
				{
					string name = Controls.GetInputName((CCInput)i);
					string primary = kb ? Controls.GetKeyCodeName(Controls.m_input_kc[i]) : Controls.GetInputControlName(Controls.m_input_joy[i]);
					string alt = kb ? Controls.GetKeyCodeName(Controls.m_input_kc_alt[i]) : Controls.GetInputControlName(Controls.m_input_joy_alt[i]);
					// Each row has a gray right-aligned name left of centre, the primary binding
					// at +60 and the alternate at +270. Alternates take ids offset by ALT_CONTROL,
					// so the two columns are selected separately.
					uim.DrawStringAlignRight(name, m_pen - Vector2.right * 60f, SMALL_SCALE, uim.m_col_gray);
					Item(i, name + ": " + primary, primary, m_pen + Vector2.right * 60f, SMALL_SCALE, 100f);
					Item(StateManager.ALT_CONTROL + i, name + " ALT: " + alt, alt, m_pen + Vector2.right * 270f, SMALL_SCALE, 100f);
					m_pen.y += 19f;
				}
				// Resets and back continue the two columns, so up and down reach them
				string[] resets = kb ? new string[] { "RESET KEYBOARD AND MOUSE", "RESET KEYBOARD", "CLEAR ALL" } : new string[] { "RESET GAMEPAD", "RESET GAMEPAD (ALTERNATE)", "RESET JOYSTICK", "CLEAR ALL" };
				for (int i = 0; i < resets.Length; i++)
					Item(StateManager.BACK_INDEX + 1 + i, resets[i], resets[i], m_pen + new Vector2(i % 2 == 0 ? 60f : 270f, 10f + (i / 2) * 19f), SMALL_SCALE, 100f);
				// BACK sits below the reset rows, in the left column.
				Item(StateManager.BACK_INDEX, "BACK", "BACK", m_pen + new Vector2(60f, 70f), SMALL_SCALE, 100f);
			}
			else if (micro == (int)ControlsMicroState.MOUSE)
			{
				Title("MOUSE SETUP");
				Item(0, "MOUSE SMOOTHING", StateManager.GetMouseSmooth());
				Item(1, "INVERT MOUSE Y", StateManager.GetMouseInvert());
				Item(2, "SENSITIVITY X", StateManager.GetMouseSensX());
				Item(3, "SENSITIVITY Y", StateManager.GetMouseSensY());
				Item(4, "MOUSE ROLL", StateManager.GetMouseRoll());
				Item(5, "MOUSE LIMIT", StateManager.GetMouseLimit());
				Item(StateManager.BACK_INDEX, "BACK");
			}
			else
			{
				Title("CONTROLS");
				Item(0, "CONTROLLER SETUP");
				Item(1, "KEYBOARD SETUP");
				Item(2, "MOUSE SETUP");
				Item(3, "AUTO-LEVELING", StateManager.GetOptionAutoLeveling());
				Item(4, "AIM ASSIST", StateManager.GetOptionAimAssist());
				Item(5, "INVERT Y-AXIS ON ALL TURNING CONTROLS");
				Item(6, "VIBRATION", StateManager.GetVibration());
				Item(7, "MOUSE CONTROL", StateManager.GetMouseEnabled());
				Item(8, "JOYSTICK DEADZONE", StateManager.GetDeadzone());
				Item(9, "JOYSTICK SENSITIVITY", StateManager.GetJoySensitivity());
				Item(StateManager.BACK_INDEX, "BACK");
			}
		}

		// What gameplay writes for the player to see: ship state in the lower corners, messages at
		// the top, the self-destruct countdown in the middle
		void DrawHUD()
		{
			PlayerShip ps = GameManager.m_player_ship;
			// Draws nothing, and records no rows, when the HUD is switched off, the UI is hidden
			// or there is no ship.
			if (!GameManager.m_show_hud || GameManager.hide_ui || ps == null)
				return;

			float left = UIManager.UI_LEFT + 40f;
			float right = UIManager.UI_RIGHT - 40f;
			float bottom = UIManager.UI_BOTTOM - 40f;
			// Values round up, so 29.2 hitpoints shows as 30 yet is already drawn red, since the
			// colour tests the raw value.
			HUDText("HITPOINTS: " + Ceil(ps.m_hitpoints), new Vector2(left, bottom - 30f), -1, ps.m_hitpoints < 30f ? uim.m_col_red : uim.m_col_ui3);
			HUDText("ENERGY: " + Ceil(ps.m_energy), new Vector2(left, bottom), -1, uim.m_col_ui3);
			HUDText("WEAPON: " + PlayerShip.m_weapon_type.ToString().Replace('_', ' '), new Vector2(right, bottom - 60f), 1, uim.m_col_ui3);
			HUDText("AMMO: " + PlayerShip.m_ammo, new Vector2(right, bottom - 30f), 1, uim.m_col_ui3);
			HUDText("MISSILE: " + PlayerShip.m_missile_type.ToString().Replace('_', ' ') + " " + PlayerShip.m_missile_ammo[(int)PlayerShip.m_missile_type], new Vector2(right, bottom), 1, uim.m_col_ui3);
			if (ps.m_boost_ui_fade > 0f)
				HUDText("BOOST", new Vector2(m_position.x, bottom), 0, uim.m_col_ui4 * ps.m_boost_ui_fade);
			if (StateManager.m_challenge_mode)
				HUDText("ROBOTS DESTROYED: " + StateManager.m_challenge_robots_destroyed, new Vector2(left, UIManager.UI_TOP + 40f), -1, uim.m_col_ui3);

			for (int i = 0; i < GameManager.m_msg_strings.Length; i++)
			{
				// Empty message slots are skipped but keep their place, so slot i always draws 40
				// + 25·i units below the top.
				if (GameManager.m_msg_strings[i] != "")
				{
					Color c = uim.m_col_white;
					// The remaining message time becomes alpha, clamped so a timer above 1 is
					// fully opaque.
					c.a = Mathf.Clamp01(GameManager.m_msg_timer[i]);
					HUDText(GameManager.m_msg_strings[i], new Vector2(m_position.x, UIManager.UI_TOP + 40f + i * 25f), 0, c);
				}
			}

			if (StateManager.m_must_escape)
				HUDText("SELF DESTRUCT: " + Ceil(Mathf.Max(0f, StateManager.m_escape_timer)), m_position - Vector2.up * 150f, 0, uim.m_col_red);
		}

		// Damage (red) and pickup (white) flashes as quads over the whole view
		void DrawHUDDamage()
		{
			PlayerShip ps = GameManager.m_player_ship;
			if (ps == null)
				return;

			// The quad's width scales with screen width over height, so it follows the aspect
			// ratio.
			float w = UIManager.TOP_OFFSET * Screen.width / Screen.height;
			// Slow and fast flashes add up, clamped to 1, and at most half opacity is applied; the
			// pickup flash uses 0.3 times its value.
			float damage = Mathf.Clamp01(ps.m_damage_flash_slow + ps.m_damage_flash_fast);
			if (damage > 0f)
			{
				uim.DrawQuadUI(m_position, w, UIManager.TOP_OFFSET, uim.m_col_damage, damage * 0.5f, (int)AtlasIndex0.BOX_SOLID0);
				m_rows.Add("DAMAGE FLASH: " + damage.ToString("0.00"));
			}
			if (ps.m_pickup_flash > 0f)
			{
				uim.DrawQuadUI(m_position, w, UIManager.TOP_OFFSET, uim.m_col_white, ps.m_pickup_flash * 0.3f, (int)AtlasIndex0.BOX_SOLID0);
				m_rows.Add("PICKUP FLASH: " + ps.m_pickup_flash.ToString("0.00"));
			}
		}

		static int Ceil(float f)
		{
			return (int)System.Math.Ceiling(f);
		}

		void HUDText(string s, Vector2 pos, int align, Color c)
		{
			// A negative align means left, positive means right and zero means centred; every call
			// also records its row.
			if (align < 0)
				uim.DrawStringAlignLeft(s, pos, TEXT_SCALE, c);
			else if (align > 0)
				uim.DrawStringAlignRight(s, pos, TEXT_SCALE, c);
			else
				uim.DrawStringAlignCenter(s, pos, TEXT_SCALE, c);
			m_rows.Add(s);
		}

		void Title(string s)
		{
			uim.DrawStringAlignCenter(s, m_pen, TITLE_SCALE, uim.m_col_ui4);
			m_rows.Add(s);
			// Pen steps: 60 after a title, 30 after text, 40 after a menu item.
			m_pen.y += 60f;
		}

		void Text(string s)
		{
			uim.DrawStringAlignCenter(s, m_pen, TEXT_SCALE, uim.m_col_white);
			m_rows.Add(s);
			m_pen.y += 30f;
		}

		// A row of a vertical menu: "LABEL" or "LABEL: VALUE"
		void Item(int id, string label, string value = null)
		{
			// A null value leaves the label alone; otherwise the value follows a colon and a
			// space.
			string s = (value == null) ? label : label + ": " + value;
			Item(id, s, s, m_pen, ITEM_SCALE, 260f);
			m_pen.y += 40f;
		}

		// A selectable item: its text centred on pos, a box behind it when selected, its row kept
		// and its position added to the selection list for FindMousePosition and ControllerMenu
		void Item(int id, string row, string text, Vector2 pos, float scale, float half_w)
		{
			// Highlighting compares the manager's current selection with this id, so items sharing
			// an id both light up.
			bool selected = (uim.m_menu_selection == id);
			if (selected)
				uim.DrawQuadUI(pos, half_w, scale * 1.6f, uim.m_col_ui0, 0.6f, (int)AtlasIndex0.BOX_SOLID0);
			uim.DrawStringAlignCenter(text, pos, scale, selected ? uim.m_col_white : uim.m_col_ui2);
			m_rows.Add((selected ? "> " : "  ") + row);
			// Once MAX_SL entries are stored, further items still draw and record rows but are not
			// added to the selection arrays.
			if (uim.m_sl_num < UIManager.MAX_SL)
			{
				uim.m_sl_pos[uim.m_sl_num] = pos;
				uim.m_sl_menu_select[uim.m_sl_num] = id;
				uim.m_sl_num++;
			}
		}
	}
}
