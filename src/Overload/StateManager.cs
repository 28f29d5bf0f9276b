/*
 * Runs the game's front end and play session as one state machine that is driven once per frame
 * through Update. Static fields hold the current and queued GameState, a per-menu sub-state, a
 * micro-state for the controls pages and two timers. ChangeMenuState only queues the next state;
 * Update applies it at the start of the following frame and then calls the handler for that state.
 * Most menu handlers follow the same steps: sub-state 0 builds the UI element (usually after 0.5
 * s), sub-state 1 acts on the chosen index, and a later sub-state waits out a short delay before
 * changing state. The constructor must run first and SetQuickReferences before the first Update,
 * because every handler uses uim and audio; settings are read and written through GamePreferences
 * by LoadPreferences and SavePreferences.
 */
using UnityEngine;

namespace Overload
{
	/// <summary>
	/// Almost all state is static, so static entry points such as ChangeMenuState, StartGameplay
	/// and MakeGamePause can be called without an instance; only the in-game options flag and the
	/// pause music fade are stored per instance.
	/// </summary>
	public class StateManager
	{
		/// <summary>
		/// Order matters: InitializeGameState freezes time and sets INIT, LoadPreferences replaces
		/// the field defaults with stored values, and only then does SetAllGraphicsSettings apply
		/// them. Swapping the last two would apply defaults and ignore saved graphics settings
		/// until they are changed again.
		/// </summary>
		public StateManager(GameManager g)
		{
			StateManager.gm = g;
			this.InitializeGameState();
			StateManager.LoadPreferences();
			StateManager.SetAllGraphicsSettings();
		}

		/// <summary>
		/// In this class uim and audio are assigned only here, yet Update and every handler
		/// dereference them, so this must be called after GameManager has its UI manager and audio
		/// layer and before the first Update.
		/// </summary>
		public void SetQuickReferences()
		{
			StateManager.uim = GameManager.m_ui_manager;
			StateManager.audio = GameManager.m_audio_layer;
		}

		/// <summary>
		/// Current and next state are both set to INIT so the first Update does not switch states.
		/// A time scale of 0 stops the scaled timers (m_state_timer, FRAMETIME_GAME) until
		/// StartGameplay sets it to 1, while menu logic keeps running on unscaled time.
		/// </summary>
		public void InitializeGameState()
		{
			GameState gameState = GameState.INIT;
			StateManager.m_next_game_state = gameState;
			StateManager.m_game_state = gameState;
			StateManager.m_sub_state = 0;
			StateManager.m_menu_sub_state = 0;
			Time.timeScale = 0.0f;
			Cursor.visible = true;
			Cursor.lockState = CursorLockMode.None;
		}

		public void Update()
		{
			// FRAMETIME_GAME follows Time.timeScale and is 0 while paused; FRAMETIME_UI and the
			// menu timer use unscaled time so menus, delays and the music fade keep moving while
			// gameplay is frozen.
			RUtility.FRAMETIME_GAME = Time.deltaTime;
			RUtility.FRAMETIME_UI = Time.unscaledDeltaTime;
			StateManager.m_menu_state_timer += Time.unscaledDeltaTime;
			StateManager.m_state_timer += Time.deltaTime;
			// The queued state is applied here, before dispatch, so a change requested during a
			// handler takes effect on the next frame, and the new handler starts with the
			// sub-state and timer that ChangeMenuState reset.
			StateManager.m_game_state = StateManager.m_next_game_state;
			// Set before dispatch from the pause flag and whether options were opened in game;
			// PausedUpdate sets it to true again during the frame, so the fade is on for the pause
			// menu and for options opened from it.
			this.m_pause_fade_music = (StateManager.m_paused && this.m_options_ingame);
			// A state value with no case here gets no handler that frame; only the fade and cursor
			// code below runs.
			switch (StateManager.m_game_state)
			{
			case GameState.INIT:
				this.InitUpdate();
				break;
			case GameState.TEASER_WARNING:
				this.TeaserWarningUpdate();
				break;
			case GameState.UPSELL_SCREEN:
				this.UpsellUpdate(false);
				break;
			case GameState.TEASER_COMPLETE_SCREEN:
				this.UpsellUpdate(true);
				break;
			case GameState.MAIN_MENU:
				this.MainMenuUpdate();
				break;
			case GameState.GAMEPLAY:
				this.GameplayUpdate();
				break;
			case GameState.LOAD_LEVEL:
				this.LoadLevelUpdate();
				break;
			case GameState.LEVEL_SELECT:
				this.LevelSelectUpdate();
				break;
			case GameState.DIFFICULTY_SELECT:
				this.DifficultySelectUpdate();
				break;
			case GameState.OPTIONS:
				this.OptionsUpdate();
				break;
			case GameState.CONTROLS_OPTIONS:
				this.ControlsOptionsUpdate();
				break;
			case GameState.GRAPHICS_OPTIONS:
				this.GraphicsOptionsUpdate();
				break;
			case GameState.SOUND_OPTIONS:
				this.SoundOptionsUpdate();
				break;
			case GameState.GAME_OVER:
				this.GameOverUpdate();
				break;
			}

			if (this.m_pause_fade_music)
			{
				// The fade moves by 2 per unscaled second and is clamped to 0..1, so it takes 0.5
				// s either way; at 60 frames per second each frame adds or removes about 0.033.
				this.m_pause_fade_amount = Mathf.Min(1f, this.m_pause_fade_amount + RUtility.FRAMETIME_UI * 2f);
			}
			else
			{
				this.m_pause_fade_amount = Mathf.Max(0f, this.m_pause_fade_amount - RUtility.FRAMETIME_UI * 2f);
			}
			// At full fade the music filter gets 0.5 and volume 1 - 0.5 = 0.5; at zero fade the
			// filter gets 0 and volume 1, so the music returns to normal when unpaused.
			StateManager.audio.AdjustMusicFilter(this.m_pause_fade_amount * 0.5f, 0f);
			StateManager.audio.AdjustMusicVolume(1f - this.m_pause_fade_amount * 0.5f);
			// The cursor is captured only during unpaused gameplay; every other state and the
			// pause menu release it.
			bool lockMouse = false;
			if (StateManager.m_game_state == GameState.GAMEPLAY)
			{
				if (StateManager.m_paused)
				{
					lockMouse = false;
				}
				else
				{
					lockMouse = true;
				}
			}
			else
			{
				lockMouse = false;
			}
			if (lockMouse)
			{
				// In a build the cursor is captured whenever lockMouse is true; in the editor only
				// when the mouse control option is 1. When the test fails the cursor keeps
				// whatever state it already had.
				if (!Application.isEditor || StateManager.opt_use_mouse == 1)
				{
					Cursor.lockState = CursorLockMode.Locked;
					Cursor.visible = false;
				}
			}
			else
			{
				Cursor.lockState = CursorLockMode.None;
				Cursor.visible = true;
			}
			// Cleared after all per-state work, so the next frame's handler starts with no mouse
			// selection carried over.
			StateManager.uim.m_mouse_menu_selection = -1;
		}

		/// <summary>
		/// The menu timer runs on unscaled time from 0 at startup, so the teaser warning is queued
		/// once just over one second has passed.
		/// </summary>
		public void InitUpdate()
		{
			if (StateManager.m_menu_state_timer > 1f)
			{
				StateManager.ChangeMenuState(GameState.TEASER_WARNING);
			}
		}
		
		/// <summary>
		/// Leaving GAMEPLAY through this call pauses the game first (HUD removed, time frozen,
		/// challenge best recorded). Resetting the menu sub-state and timer makes the target
		/// state's handler start at its sub-state 0 with any 0.5 s delay counted from now.
		/// </summary>
		public static void ChangeMenuState(GameState new_state)
		{
			if (StateManager.m_game_state == GameState.GAMEPLAY)
			{
				StateManager.MakeGamePause();
			}
			StateManager.m_next_game_state = new_state;
			StateManager.m_menu_sub_state = 0;
			StateManager.m_menu_state_timer = 0f;
		}

		/// <summary>
		/// Sets which menu index starts highlighted; handlers call it right after creating their
		/// menu element.
		/// </summary>
		public void SetDefaultSelection(int def_select)
		{
			StateManager.uim.m_menu_selection = def_select;
		}

		/// <summary>
		/// Runs both as its own state and from GameplayUpdate after a death during the escape
		/// sequence; finished picks the completion element instead of the upsell element. When it
		/// is reached from gameplay, the ChangeMenuState calls below also pause the game first.
		/// </summary>
		public void UpsellUpdate(bool finished)
		{
			StateManager.uim.MouseSelectUpdate();
			switch (StateManager.m_menu_sub_state)
			{
			case 0:
				// The menu appears only after 0.5 s of unscaled time in this state, which gives a
				// short gap after the previous screen was destroyed.
				if (StateManager.m_menu_state_timer > 0.5f)
				{
					StateManager.uim.ShowBackground(BackgroundImages.MAIN_MENU);
					if (finished)
					{
						StateManager.uim.CreateUIElement(UIManager.SCREEN_CENTER, UIManager.SORT_HIGH1, UIElementType.TEASER_COMPLETE_MENU);
					}
					else
					{
						StateManager.uim.CreateUIElement(UIManager.SCREEN_CENTER, UIManager.SORT_HIGH1, UIElementType.UPSELL_MENU);
					}
					StateManager.m_menu_sub_state = 1;
					this.SetDefaultSelection(0);
				}
				break;
			case 1:
				StateManager.uim.ControllerMenu();
				// Only selections 0 to 3 and BACK_INDEX (100) are handled; any other selected
				// value does nothing on a confirm.
				if (StateManager.uim.PushedSelect(StateManager.BACK_INDEX))
				{
					switch (StateManager.uim.m_menu_selection)
					{
					case 0:
						this.OpenPOPage();
						StateManager.audio.PlayCue2D(83, 1f, 0f);
						break;
					case 1:
						this.SendFeedback();
						StateManager.audio.PlayCue2D(83, 1f, 0f);
						break;
					case 2:
						Application.Quit();
						break;
					case 3:
						// Selection 3 jumps straight into the first challenge level.
						StateManager.m_level_to_load = (StateManager.m_level_last = StateManager.CHALLENGE_LEVEL);
						// Start and last level are set to the same index, so the run covers one
						// level; challenge index 0 matches what the level select does for
						// CHALLENGE_LEVEL.
						StateManager.m_challenge_index = 0;
						StateManager.ChangeMenuState(GameState.DIFFICULTY_SELECT);
						StateManager.uim.DestroyAll();
						StateManager.audio.PlayCue2D(81, 1f, 0f);
						break;
					case StateManager.BACK_INDEX:
						// Back does not change state at once: it clears the UI and moves to
						// sub-state 2, which waits 0.5 s on the reset timer before queuing the
						// main menu.
						StateManager.m_menu_state_timer = 0f;
						StateManager.m_menu_sub_state = 2;
						StateManager.uim.DestroyAll();
						StateManager.audio.PlayCue2D(81, 1f, 0f);
						break;
					}
				}
				break;
			case 2:
				if (StateManager.m_menu_state_timer > 0.5f)
				{
					StateManager.ChangeMenuState(GameState.MAIN_MENU);
				}
				break;
			}
		}

		/// <summary>
		/// Unlike the other screens this one builds its element on the first frame with no delay,
		/// and the highlight starts on BACK_INDEX so that one confirm press continues.
		/// </summary>
		public void TeaserWarningUpdate()
		{
			StateManager.uim.MouseSelectUpdate();
			switch (StateManager.m_menu_sub_state)
			{
			case 0:
				StateManager.uim.ShowBackground(BackgroundImages.MAIN_MENU);
				StateManager.uim.CreateUIElement(UIManager.SCREEN_CENTER, UIManager.SORT_HIGH1, UIElementType.TEASER_WARNING);
				StateManager.m_menu_sub_state = 1;
				this.SetDefaultSelection(StateManager.BACK_INDEX);
				break;
			case 1:
				StateManager.uim.ControllerMenu();
				// The screen only reacts when the back entry is the selected one; confirming any
				// other index leaves it showing.
				if (StateManager.uim.PushedSelect(StateManager.BACK_INDEX) && StateManager.uim.m_menu_selection == StateManager.BACK_INDEX)
				{
					StateManager.m_menu_state_timer = 0f;
					StateManager.m_menu_sub_state = 2;
					StateManager.uim.DestroyAll();
					StateManager.audio.PlayCue2D(81, 1f, 0f);
				}
				break;
			case 2:
				if (StateManager.m_menu_state_timer > 0.5f)
				{
					StateManager.ChangeMenuState(GameState.MAIN_MENU);
				}
				break;
			}
		}

		/// <summary>
		/// Hands a fixed web address to Application.OpenURL; the game keeps running in its current
		/// menu state.
		/// </summary>
		public void OpenPOPage()
		{
			Application.OpenURL("http://www.game-site.example/");
		}

		public void SendFeedback()
		{
			Application.OpenURL("mailto:feedback@studio.example?subject=Overload Playable Teaser feedback");
		}

		/// <summary>
		/// Sub-state 0 runs once per entry into the main menu, so music is started once and not
		/// restarted each frame.
		/// </summary>
		public void MainMenuUpdate()
		{
			StateManager.uim.MouseSelectUpdate();
			switch (StateManager.m_menu_sub_state)
			{
			case 0:
				StateManager.uim.ShowBackground(BackgroundImages.MAIN_MENU);
				StateManager.uim.CreateUIElement(UIManager.SCREEN_CENTER, UIManager.SORT_HIGH1, UIElementType.MAIN_MENU);
				StateManager.m_menu_sub_state = 1;
				this.SetDefaultSelection(0);
				StateManager.audio.PlayMusic(1, false);
				// Cleared so that options opened from here return to the main menu rather than to
				// gameplay.
				this.m_options_ingame = false;
				break;
			case 1:
				StateManager.uim.ControllerMenu();
				// Editor-only shortcut that starts gameplay in the scene already loaded (dontload
				// is true) without choosing a level or difficulty. The confirm check below still
				// runs in the same frame.
				if (Application.isEditor && Input.GetKeyDown(KeyCode.F1))
				{
					StateManager.uim.DestroyAll();
					PlayerShip.InitializeForNewGame();
					StateManager.StartGameplay(0, true);
				}
				// -1 is passed here instead of BACK_INDEX; this menu leaves through selection 10,
				// which goes to the upsell screen.
				if (StateManager.uim.PushedSelect(-1))
				{
					switch (StateManager.uim.m_menu_selection)
					{
					case 0:
						StateManager.uim.DestroyAll();
						StateManager.ChangeMenuState(GameState.LEVEL_SELECT);
						StateManager.audio.PlayCue2D(81, 1f, 0f);
						break;
					case 1:
						// Unlike the other entries, this one leaves the main menu element in place
						// when changing state.
						StateManager.ChangeMenuState(GameState.ACHIEVEMENTS);
						StateManager.audio.PlayCue2D(81, 1f, 0f);
						break;
					case 2:
						this.m_options_ingame = false;
						StateManager.uim.DestroyAll();
						StateManager.ChangeMenuState(GameState.OPTIONS);
						StateManager.audio.PlayCue2D(81, 1f, 0f);
						break;
					case 3:
						StateManager.uim.DestroyAll();
						StateManager.ChangeMenuState(GameState.LOAD_LEVEL);
						StateManager.audio.PlayCue2D(81, 1f, 0f);
						break;
					case 4:
						this.OpenPOPage();
						StateManager.audio.PlayCue2D(83, 1f, 0f);
						break;
					case 5:
						this.SendFeedback();
						StateManager.audio.PlayCue2D(83, 1f, 0f);
						break;
					case 10:
						// Exit clears the UI and moves to sub-state 3, which queues the upsell
						// screen on the next frame with no timer wait.
						StateManager.uim.DestroyAll();
						StateManager.m_menu_state_timer = 0f;
						StateManager.m_menu_sub_state = 3;
						StateManager.audio.PlayCue2D(81, 1f, 0f);
						break;
					default:
						break;
					}
				}
				break;
			case 2:
				// Starts from build index 1 when the loaded scene is named "MainMenu", otherwise
				// from the current scene's index, and runs to the last build index. For example,
				// with 6 scenes in the build the range is 1 to 5 from the main menu scene.
				StateManager.StartNewGame((!(Application.loadedLevelName == "MainMenu")) ? Application.loadedLevel : 1, Application.levelCount - 1);
				break;
			case 3:
				StateManager.ChangeMenuState(GameState.UPSELL_SCREEN);
				break;
			}
		}

		public void LevelSelectUpdate()
		{
			StateManager.uim.MouseSelectUpdate();
			switch (StateManager.m_menu_sub_state)
			{
			case 0:
				if (StateManager.m_menu_state_timer > 0.5f)
				{
					StateManager.uim.ShowBackground(BackgroundImages.MAIN_MENU);
					StateManager.uim.CreateUIElement(UIManager.SCREEN_CENTER, UIManager.SORT_HIGH1, UIElementType.LEVEL_SELECT_MENU);
					StateManager.m_menu_sub_state = 1;
					// Highlights the entry for the last chosen start level, one less than its
					// build index: the practice level 1 gives entry 0 and the first reactor level
					// 2 gives entry 1.
					this.SetDefaultSelection(StateManager.m_level_to_load - 1);
				}
				break;
			case 1:
				StateManager.uim.ControllerMenu();
				if (StateManager.uim.PushedSelect(StateManager.BACK_INDEX))
				{
					switch (StateManager.uim.m_menu_selection)
					{
					case 0:
					case 1:
					case 2:
					case 3:
						// Each entry sets the build index range StartNewGame will use: practice 1
						// to 1, reactor 2 to 3, and the two challenge levels 4 and 5 on their own
						// with challenge index 0 or 1.
						if (StateManager.uim.m_menu_selection == 0)
						{
							StateManager.m_level_to_load = (StateManager.m_level_last = StateManager.PRACTICE_LEVEL);
						}
						else if (StateManager.uim.m_menu_selection == 1)
						{
							StateManager.m_level_to_load = StateManager.REACTOR_LEVEL_FIRST;
							StateManager.m_level_last = StateManager.REACTOR_LEVEL_LAST;
						}
						else if (StateManager.uim.m_menu_selection == 2)
						{
							StateManager.m_level_to_load = (StateManager.m_level_last = StateManager.CHALLENGE_LEVEL);
							StateManager.m_challenge_index = 0;
						}
						else
						{
							StateManager.m_level_to_load = (StateManager.m_level_last = StateManager.CHALLENGE_LEVEL2);
							StateManager.m_challenge_index = 1;
						}
						// No delay sub-state is needed here, because the difficulty screen waits
						// 0.5 s before showing its menu.
						StateManager.ChangeMenuState(GameState.DIFFICULTY_SELECT);
						StateManager.uim.DestroyAll();
						StateManager.audio.PlayCue2D(81, 1f, 0f);
						break;
					case StateManager.BACK_INDEX:
						StateManager.m_menu_state_timer = 0f;
						StateManager.m_menu_sub_state = 2;
						StateManager.uim.DestroyAll();
						StateManager.audio.PlayCue2D(81, 1f, 0f);
						break;
					}
				}
				break;
			case 2:
				if (StateManager.m_menu_state_timer > 0.5f)
				{
					StateManager.ChangeMenuState(GameState.MAIN_MENU);
				}
				break;
			}
		}

		/// <summary>
		/// The chosen difficulty index is stored as is, so 0, 1 and 2 match the EASY, NORMAL and
		/// HARD labels in GetDifficultyLevel. Back returns to the level select after 0.5 s.
		/// </summary>
		public void DifficultySelectUpdate()
		{
			StateManager.uim.MouseSelectUpdate();
			switch (StateManager.m_menu_sub_state)
			{
			case 0:
				if (StateManager.m_menu_state_timer > 0.5f)
				{
					StateManager.uim.ShowBackground(BackgroundImages.MAIN_MENU);
					StateManager.uim.CreateUIElement(UIManager.SCREEN_CENTER, UIManager.SORT_HIGH1, UIElementType.DIFFICULTY_MENU);
					StateManager.m_menu_sub_state = 1;
					// Highlight starts on index 1, the middle difficulty.
					this.SetDefaultSelection(1);
				}
				break;
			case 1:
				StateManager.uim.ControllerMenu();
				if (StateManager.uim.PushedSelect(StateManager.BACK_INDEX))
				{
					switch (StateManager.uim.m_menu_selection)
					{
					case 0:
					case 1:
					case 2:
						GameManager.m_difficulty_level = StateManager.uim.m_menu_selection;
						StateManager.m_menu_state_timer = 0f;
						StateManager.m_menu_sub_state = 3;
						StateManager.uim.DestroyAll();
						StateManager.audio.PlayCue2D(81, 1f, 0f);
						break;
					case StateManager.BACK_INDEX:
						StateManager.m_menu_state_timer = 0f;
						StateManager.m_menu_sub_state = 2;
						StateManager.uim.DestroyAll();
						StateManager.audio.PlayCue2D(81, 1f, 0f);
						break;
					}
				}
				break;
			case 2:
				if (StateManager.m_menu_state_timer > 0.5f)
				{
					StateManager.ChangeMenuState(GameState.LEVEL_SELECT);
				}
				break;
			case 3:
				if (StateManager.m_menu_state_timer > 0.5f)
				{
					// Challenge mode is cleared here, while must_init is set for start levels at
					// or above CHALLENGE_LEVEL (4 and 5). GameplayUpdate reads must_init in its
					// setup step to choose between the two Robot setup calls.
					StateManager.m_challenge_mode = false;
					StateManager.m_challenge_mode_must_init = (StateManager.m_level_to_load >= StateManager.CHALLENGE_LEVEL);
					StateManager.StartNewGame(StateManager.m_level_to_load, StateManager.m_level_last);
				}
				break;
			}
		}

		/// <summary>
		/// Lists every build scene except index 0 and shows it in pages of four. List entries use
		/// selection values above BACK_INDEX, while 1, 2 and 3 are page back, page forward and
		/// exit.
		/// </summary>
		public void LoadLevelUpdate()
		{
			StateManager.uim.MouseSelectUpdate();
			switch (StateManager.m_menu_sub_state)
			{
			case 0:
				StateManager.uim.ShowBackground(BackgroundImages.MAIN_MENU);
				StateManager.uim.CreateUIElement(UIManager.SCREEN_CENTER, UIManager.SORT_HIGH1, UIElementType.LOAD_LEVEL_MENU);
				StateManager.m_menu_sub_state = 1;
				// BACK_INDEX + 1 (101) is the first level entry, so the list opens on "Level 1".
				this.SetDefaultSelection(StateManager.BACK_INDEX + 1);
				// One name per scene after index 0; with 6 scenes in the build this holds "Level
				// 1" to "Level 5".
				StateManager.m_available_levels = new string[Application.levelCount - 1];
				for (int i = 0; i < StateManager.m_available_levels.Length; i++)
				{
					StateManager.m_available_levels[i] = "Level " + (i + 1);
				}
				StateManager.m_loadlevel_first = 0;
				// The window ends three entries after its start, clamped to the last entry: with 5
				// names the first page is 0 to 3.
				StateManager.m_loadlevel_last = Mathf.Min(StateManager.m_loadlevel_first + 3, StateManager.m_available_levels.Length - 1);
				break;
			case 1:
				StateManager.uim.ControllerMenu();
				if (StateManager.uim.PushedSelect(-1))
				{
					StateManager.m_menu_state_timer = 0f;
					StateManager.audio.PlayCue2D(81, 1f, 0f);
					if (StateManager.uim.m_menu_selection == 1)
					{
						// Moves the window back one page and recomputes its end; from a page
						// starting at 4 this gives 0 to 3.
						StateManager.m_loadlevel_first -= 4;
						StateManager.m_loadlevel_last = Mathf.Min(StateManager.m_loadlevel_first + 3, StateManager.m_available_levels.Length - 1);
					}
					else if (StateManager.uim.m_menu_selection == 2)
					{
						// The next page starts just past the current end: after 0 to 3 with 5
						// names it becomes 4 to min(7, 4) = 4.
						StateManager.m_loadlevel_first = StateManager.m_loadlevel_last + 1;
						StateManager.m_loadlevel_last = Mathf.Min(StateManager.m_loadlevel_first + 3, StateManager.m_available_levels.Length - 1);
					}
					else if (StateManager.uim.m_menu_selection == 3)
					{
						StateManager.m_menu_state_timer = 0f;
						StateManager.uim.DestroyAll();
						StateManager.m_menu_sub_state = 3;
					}
					else
					{
						// Removing BACK_INDEX turns the selection into a build index: selection
						// 101 loads scene 1 and 103 loads scene 3.
						StateManager.m_level_to_load = StateManager.uim.m_menu_selection - StateManager.BACK_INDEX;
						StateManager.m_menu_state_timer = 0f;
						StateManager.uim.DestroyAll();
						StateManager.m_menu_sub_state = 2;
					}
				}
				break;
			case 2:
				// Runs on the frame after the choice with no timer wait, starting at the chosen
				// scene and ending at the last build index.
				StateManager.StartNewGame(StateManager.m_level_to_load, Application.levelCount - 1);
				break;
			case 3:
				if (StateManager.m_menu_state_timer > 0.5f)
				{
					StateManager.ChangeMenuState(GameState.MAIN_MENU);
				}
				break;
			}
		}

		/// <summary>
		/// Shared by the main menu and the pause or death menus; m_options_ingame decides where
		/// Back returns to.
		/// </summary>
		public void OptionsUpdate()
		{
			StateManager.uim.MouseSelectUpdate();
			switch (StateManager.m_menu_sub_state)
			{
			case 0:
				if (StateManager.m_menu_state_timer > 0.5f)
				{
					StateManager.uim.CreateUIElement(UIManager.SCREEN_CENTER, UIManager.SORT_HIGH1, UIElementType.OPTIONS_MENU);
					StateManager.m_menu_sub_state = 1;
					this.SetDefaultSelection(0);
				}
				break;
			case 1:
				StateManager.uim.ControllerMenu();
				if (StateManager.uim.PushedSelect(StateManager.BACK_INDEX))
				{
					switch (StateManager.uim.m_menu_selection)
					{
					case 0:
						StateManager.ChangeMenuState(GameState.CONTROLS_OPTIONS);
						StateManager.uim.DestroyAll();
						StateManager.audio.PlayCue2D(81, 1f, 0f);
						break;
					case 1:
						StateManager.ChangeMenuState(GameState.GRAPHICS_OPTIONS);
						StateManager.uim.DestroyAll();
						StateManager.audio.PlayCue2D(81, 1f, 0f);
						break;
					case 2:
						StateManager.ChangeMenuState(GameState.SOUND_OPTIONS);
						StateManager.uim.DestroyAll();
						StateManager.audio.PlayCue2D(81, 1f, 0f);
						break;
					case StateManager.BACK_INDEX:
						// Settings changed in the sub-menus are written to storage here, when this
						// menu is left through Back; the sub-menus' own Back entries do not save.
						StateManager.SavePreferences();
						StateManager.m_menu_state_timer = 0f;
						StateManager.m_menu_sub_state = 2;
						StateManager.uim.DestroyAll();
						StateManager.audio.PlayCue2D(81, 1f, 0f);
						break;
					}
				}
				break;
			case 2:
				if (StateManager.m_menu_state_timer > 0.5f)
				{
					// Going back to GAMEPLAY leaves m_paused set, so GameplayUpdate sends the next
					// frame to the pause or game over handler, and because ChangeMenuState reset
					// the menu sub-state that handler rebuilds its menu.
					if (this.m_options_ingame)
					{
						StateManager.ChangeMenuState(GameState.GAMEPLAY);
					}
					else
					{
						StateManager.ChangeMenuState(GameState.MAIN_MENU);
					}
				}
				break;
			}
		}

		public void ControlsOptionsUpdate()
		{
			// During a key or button capture the mouse selection is not updated, so the selected
			// row stays fixed until the capture ends.
			if (StateManager.m_menu_sub_state != 2)
			{
				StateManager.uim.MouseSelectUpdate();
			}
			switch (StateManager.m_menu_sub_state)
			{
			case 0:
				if (StateManager.m_menu_state_timer > 0.5f)
				{
					StateManager.uim.CreateUIElement(UIManager.SCREEN_CENTER, UIManager.SORT_HIGH1, UIElementType.CONTROLS_MENU);
					StateManager.m_menu_sub_state = 1;
					// The micro-state picks the page shown (main, joystick, keyboard or mouse) and
					// the two capture modes; each page reads m_menu_selection with its own
					// meaning.
					StateManager.m_menu_micro_state = (int)ControlsMicroState.MAIN;
					this.SetDefaultSelection(0);
				}
				break;
			case 1:
				StateManager.uim.ControllerMenu();
				// Space on a binding row resets that binding on the keyboard or joystick page;
				// rows below BACK_INDEX are bindings. The remainder by ALT_CONTROL turns an
				// alternate-column row back into the input index, for example row 53 into input 3.
				if (Input.GetKeyDown(KeyCode.Space) && StateManager.uim.m_menu_selection > -1 && StateManager.uim.m_menu_selection < StateManager.BACK_INDEX)
				{
					int micro_state = StateManager.m_menu_micro_state;
					if (micro_state != (int)ControlsMicroState.KEYBOARD)
					{
						if (micro_state == (int)ControlsMicroState.JOYSTICK)
						{
							Controls.ResetControlJoy(StateManager.uim.m_menu_selection % StateManager.ALT_CONTROL);
						}
					}
					else
					{
						Controls.ResetControlKB(StateManager.uim.m_menu_selection % StateManager.ALT_CONTROL);
					}
				}
				// When option_dir is set, a direction press acts on a row like a confirm, and
				// m_select_dir gives the step. Rows use (value + n + dir) % n to wrap within
				// 0..n-1 for dir of -1, 0 or +1: auto leveling 0 stepped by -1 gives (0 + 4 - 1) %
				// 4 = 3, and 3 stepped by +1 gives 0.
				if (StateManager.uim.PushedSelect(StateManager.BACK_INDEX) || (StateManager.option_dir && StateManager.uim.PushedDir()))
				{
					switch (StateManager.m_menu_micro_state)
					{
					case (int)ControlsMicroState.MAIN:
						switch (StateManager.uim.m_menu_selection)
						{
						case 0:
							StateManager.m_menu_micro_state = (int)ControlsMicroState.JOYSTICK;
							StateManager.audio.PlayCue2D(81, 1f, 0f);
							this.SetDefaultSelection(0);
							break;
						case 1:
							StateManager.m_menu_micro_state = (int)ControlsMicroState.KEYBOARD;
							StateManager.audio.PlayCue2D(81, 1f, 0f);
							this.SetDefaultSelection(0);
							break;
						case 2:
							StateManager.m_menu_micro_state = (int)ControlsMicroState.MOUSE;
							StateManager.audio.PlayCue2D(81, 1f, 0f);
							this.SetDefaultSelection(0);
							break;
						case 3:
							StateManager.opt_auto_leveling = (StateManager.opt_auto_leveling + 4 + StateManager.uim.m_select_dir) % 4;
							StateManager.audio.PlayCue2D(83, 1f, 0f);
							break;
						case 4:
							StateManager.opt_aim_assist = (StateManager.opt_aim_assist + 2 + StateManager.uim.m_select_dir) % 2;
							StateManager.audio.PlayCue2D(83, 1f, 0f);
							break;
						case 5:
							// Flips the Y binding on all turning controls and toggles the mouse
							// invert flag between 0 and 1 whatever the direction.
							Controls.InvertAllY();
							StateManager.opt_invert_mouse = 1 - StateManager.opt_invert_mouse;
							GameManager.PopupMessage("INVERTED Y-AXIS ON ALL TURNING CONTROLS", string.Empty, -250f, 7f, false);
							StateManager.audio.PlayCue2D(83, 1f, 0f);
							break;
						case 6:
							StateManager.opt_use_vibration = (StateManager.opt_use_vibration + 2 + StateManager.uim.m_select_dir) % 2;
							StateManager.audio.PlayCue2D(83, 1f, 0f);
							break;
						case 7:
							StateManager.opt_use_mouse = (StateManager.opt_use_mouse + 2 + StateManager.uim.m_select_dir) % 2;
							StateManager.audio.PlayCue2D(83, 1f, 0f);
							break;
						case 8:
							StateManager.opt_deadzone = (StateManager.opt_deadzone + 5 + StateManager.uim.m_select_dir) % 5;
							StateManager.audio.PlayCue2D(83, 1f, 0f);
							break;
						case 9:
							StateManager.opt_joy_sensitivity = (StateManager.opt_joy_sensitivity + 4 + StateManager.uim.m_select_dir) % 4;
							StateManager.audio.PlayCue2D(83, 1f, 0f);
							break;
						case StateManager.BACK_INDEX:
							Controls.SaveControlData();
							StateManager.ChangeMenuState(GameState.OPTIONS);
							StateManager.uim.DestroyAll();
							StateManager.audio.PlayCue2D(81, 1f, 0f);
							break;
						}
						break;
					case (int)ControlsMicroState.KEYBOARD:
						switch (StateManager.uim.m_menu_selection)
						{
						// Selections 101 to 103 are the page's reset and clear actions; BACK_INDEX
						// returns to the main page, and any other selection is treated as a
						// binding row and starts a keyboard capture.
						case 101:
							Controls.ResetKBMouse(false);
							StateManager.audio.PlayCue2D(83, 1f, 0f);
							break;
						case 102:
							Controls.ResetKBMouse(true);
							StateManager.audio.PlayCue2D(83, 1f, 0f);
							break;
						case 103:
							Controls.ClearKBMouse();
							StateManager.audio.PlayCue2D(83, 1f, 0f);
							break;
						case StateManager.BACK_INDEX:
							Controls.SaveControlData();
							StateManager.m_menu_micro_state = (int)ControlsMicroState.MAIN;
							StateManager.audio.PlayCue2D(81, 1f, 0f);
							// Returning highlights the main-page entry that opened this page:
							// keyboard is 1, mouse 2 and joystick 0, as the SetDefaultSelection
							// calls in each page's back case show.
							this.SetDefaultSelection(1);
							break;
						default:
							StateManager.m_menu_micro_state = (int)ControlsMicroState.KEYBOARD_PRESS;
							StateManager.m_menu_sub_state = 2;
							// Rows at or above ALT_CONTROL are the alternate binding; row 57
							// becomes input 7 with control_remap_alt true, and row 7 becomes input
							// 7 with it false.
							StateManager.control_remap_alt = (StateManager.uim.m_menu_selection >= StateManager.ALT_CONTROL);
							StateManager.control_remap_index = StateManager.uim.m_menu_selection % StateManager.ALT_CONTROL;
							StateManager.control_remap_name = Controls.GetInputName((CCInput)StateManager.control_remap_index);
							StateManager.audio.PlayCue2D(81, 1f, 0f);
							break;
						}
						break;
					case (int)ControlsMicroState.MOUSE:
						switch (StateManager.uim.m_menu_selection)
						{
						case 0:
							// Mouse smoothing and roll wrap over 0..3, invert over 0..1 and the
							// limit over 0..2, matching the labels their getters return.
							StateManager.opt_mouse_smooth = (StateManager.opt_mouse_smooth + 4 + StateManager.uim.m_select_dir) % 4;
							StateManager.audio.PlayCue2D(83, 1f, 0f);
							break;
						case 1:
							StateManager.opt_invert_mouse = (StateManager.opt_invert_mouse + 2 + StateManager.uim.m_select_dir) % 2;
							StateManager.audio.PlayCue2D(83, 1f, 0f);
							break;
						case 2:
							// Sensitivity does not wrap with the modulo formula; AdjustSensitivity
							// steps it and keeps it within 1..100.
							StateManager.opt_mouse_sens_x = this.AdjustSensitivity(StateManager.uim.m_select_dir, StateManager.opt_mouse_sens_x);
							StateManager.audio.PlayCue2D(83, 1f, 0f);
							break;
						case 3:
							StateManager.opt_mouse_sens_y = this.AdjustSensitivity(StateManager.uim.m_select_dir, StateManager.opt_mouse_sens_y);
							StateManager.audio.PlayCue2D(83, 1f, 0f);
							break;
						case 4:
							StateManager.opt_mouse_roll = (StateManager.opt_mouse_roll + 4 + StateManager.uim.m_select_dir) % 4;
							StateManager.audio.PlayCue2D(83, 1f, 0f);
							break;
						case 5:
							StateManager.opt_mouse_limit = (StateManager.opt_mouse_limit + 3 + StateManager.uim.m_select_dir) % 3;
							StateManager.audio.PlayCue2D(83, 1f, 0f);
							break;
						case StateManager.BACK_INDEX:
							Controls.SaveControlData();
							StateManager.m_menu_micro_state = (int)ControlsMicroState.MAIN;
							this.SetDefaultSelection(2);
							StateManager.audio.PlayCue2D(81, 1f, 0f);
							break;
						}
						break;
					case (int)ControlsMicroState.JOYSTICK:
						switch (StateManager.uim.m_menu_selection)
						{
						// Selections 101 to 104 pass different flags to the joystick reset or
						// clear it; the default case starts a joystick capture in the same way as
						// the keyboard page.
						case 101:
							Controls.ResetJoystick(true, false);
							StateManager.audio.PlayCue2D(83, 1f, 0f);
							break;
						case 102:
							Controls.ResetJoystick(true, true);
							StateManager.audio.PlayCue2D(83, 1f, 0f);
							break;
						case 103:
							Controls.ResetJoystick(false, false);
							StateManager.audio.PlayCue2D(83, 1f, 0f);
							break;
						case 104:
							Controls.ClearJoystick();
							StateManager.audio.PlayCue2D(83, 1f, 0f);
							break;
						case StateManager.BACK_INDEX:
							Controls.SaveControlData();
							StateManager.m_menu_micro_state = (int)ControlsMicroState.MAIN;
							StateManager.audio.PlayCue2D(81, 1f, 0f);
							this.SetDefaultSelection(0);
							break;
						default:
							StateManager.m_menu_micro_state = (int)ControlsMicroState.JOYSTICK_PRESS;
							StateManager.m_menu_sub_state = 2;
							StateManager.control_remap_alt = (StateManager.uim.m_menu_selection >= StateManager.ALT_CONTROL);
							StateManager.control_remap_index = StateManager.uim.m_menu_selection % StateManager.ALT_CONTROL;
							StateManager.control_remap_name = Controls.GetInputName((CCInput)StateManager.control_remap_index);
							StateManager.audio.PlayCue2D(81, 1f, 0f);
							break;
						}
						break;
					}
				}
				break;
			case 2:
			{
				// Sub-state 2 polls every frame until Escape is pressed or an input is detected,
				// so nothing else on the controls screen responds while a capture is pending.
				bool remap_done = false;
				int micro_state = StateManager.m_menu_micro_state;
				if (micro_state != (int)ControlsMicroState.KEYBOARD_PRESS)
				{
					if (micro_state == (int)ControlsMicroState.JOYSTICK_PRESS)
					{
						// Escape is checked before detection, so pressing it cancels the capture
						// with nothing bound.
						if (Input.GetKeyDown(KeyCode.Escape))
						{
							StateManager.audio.PlayCue2D(81, 1f, 0f);
							remap_done = true;
						}
						else
						{
							// A joystick binding is written only once detection returns a valid
							// input; until then the capture keeps waiting.
							RWInput rwinput = Controls.DetectButtonOrAxis();
							if (rwinput.IsValid())
							{
								Controls.SetInputJoystick(StateManager.control_remap_index, StateManager.control_remap_alt, rwinput);
								StateManager.audio.PlayCue2D(83, 1f, 0f);
								remap_done = true;
							}
						}
						if (remap_done)
						{
							StateManager.m_menu_sub_state = 1;
							StateManager.m_menu_micro_state = (int)ControlsMicroState.JOYSTICK;
							// Puts the highlight back on the row that was remapped by adding
							// ALT_CONTROL back for the alternate column, so input 7 on the
							// alternate column returns to row 57.
							StateManager.uim.m_menu_selection = StateManager.control_remap_index + ((!StateManager.control_remap_alt) ? 0 : StateManager.ALT_CONTROL);
						}
					}
				}
				else
				{
					if (Input.GetKeyDown(KeyCode.Escape))
					{
						StateManager.audio.PlayCue2D(81, 1f, 0f);
						remap_done = true;
					}
					else if (Controls.DetectKBType())
					{
						Controls.SetInputKB(StateManager.control_remap_index, StateManager.control_remap_alt, Controls.m_captured_input);
						StateManager.audio.PlayCue2D(83, 1f, 0f);
						remap_done = true;
					}
					if (remap_done)
					{
						StateManager.m_menu_sub_state = 1;
						StateManager.m_menu_micro_state = (int)ControlsMicroState.KEYBOARD;
						StateManager.uim.m_menu_selection = StateManager.control_remap_index + ((!StateManager.control_remap_alt) ? 0 : StateManager.ALT_CONTROL);
					}
				}
				break;
			}
			}
		}

		/// <summary>
		/// Steps by 1 up to 25 and by 5 above it, wrapping between 1 and 100. For example 24
		/// goes to 25, 25 goes to 30, 100 wraps to 1, and going down, 1 wraps to 100 and 30 goes to
		/// 25. The final clamp holds the result in 1..100 even when the input started outside that
		/// range.
		/// </summary>
		public int AdjustSensitivity(int dir, int original)
		{
			if (dir > 0)
			{
				if (original < 25)
				{
					original++;
				}
				else if (original >= 100)
				{
					original = 1;
				}
				else
				{
					original += 5;
				}
			}
			else if (original > 25)
			{
				original -= 5;
			}
			else if (original <= 1)
			{
				original = 100;
			}
			else
			{
				original--;
			}
			original = Mathf.Clamp(original, 1, 100);
			return original;
		}

		/// <summary>
		/// Each change is applied at once through the Set methods or the camera, but nothing is
		/// saved until the options menu is left through Back.
		/// </summary>
		public void GraphicsOptionsUpdate()
		{
			StateManager.uim.MouseSelectUpdate();
			switch (StateManager.m_menu_sub_state)
			{
			case 0:
				if (StateManager.m_menu_state_timer > 0.5f)
				{
					StateManager.uim.CreateUIElement(UIManager.SCREEN_CENTER, UIManager.SORT_HIGH1, UIElementType.GRAPHICS_MENU);
					StateManager.m_menu_sub_state = 1;
					this.SetDefaultSelection(0);
				}
				break;
			case 1:
				StateManager.uim.ControllerMenu();
				if (StateManager.uim.PushedSelect(StateManager.BACK_INDEX) || (StateManager.option_dir && StateManager.uim.PushedDir()))
				{
					switch (StateManager.uim.m_menu_selection)
					{
					case 0:
						// Toggles use (value + 1) % 2 and ignore the direction, so left and right
						// both flip them.
						StateManager.gfx_vsync = (StateManager.gfx_vsync + 1) % 2;
						StateManager.audio.PlayCue2D(83, 1f, 0f);
						StateManager.SetVSync(StateManager.gfx_vsync == 1);
						break;
					case 1:
						// Texture level wraps over 0..2; SetTextureLevel turns it into a texture
						// limit of 2 - level.
						StateManager.gfx_tex_level = (StateManager.gfx_tex_level + 3 + StateManager.uim.m_select_dir) % 3;
						StateManager.audio.PlayCue2D(83, 1f, 0f);
						StateManager.SetTextureLevel(StateManager.gfx_tex_level);
						break;
					case 2:
						StateManager.gfx_ani_filter = (StateManager.gfx_ani_filter + 1) % 2;
						StateManager.audio.PlayCue2D(83, 1f, 0f);
						StateManager.SetAniFilter(StateManager.gfx_ani_filter == 1);
						break;
					case 3:
						StateManager.gfx_ssao = (StateManager.gfx_ssao + 1) % 2;
						StateManager.audio.PlayCue2D(83, 1f, 0f);
						StateManager.SetCameraGraphics();
						break;
					case 4:
						StateManager.gfx_smaa = (StateManager.gfx_smaa + 1) % 2;
						StateManager.audio.PlayCue2D(83, 1f, 0f);
						StateManager.SetCameraGraphics();
						break;
					case 5:
						StateManager.gfx_post = (StateManager.gfx_post + 1) % 2;
						StateManager.audio.PlayCue2D(83, 1f, 0f);
						StateManager.SetCameraGraphics();
						break;
					case 6:
						StateManager.gfx_light_shafts = (StateManager.gfx_light_shafts + 1) % 2;
						StateManager.audio.PlayCue2D(83, 1f, 0f);
						// The flag changes right away, but the popup tells the player the change
						// shows only from the next level start.
						LightShafts.DISABLED = (StateManager.gfx_light_shafts == 0);
						GameManager.PopupMessage("LIGHT SHAFT SETTINGS TAKE EFFECT ON NEXT LEVEL START", string.Empty, -300f, 5f, false);
						break;
					case 7:
						// FOV index wraps over 0..4, which GetFOV shows as 68 to 76 degrees in
						// steps of 2; the player ship is told to update its view at once.
						StateManager.opt_fov = (StateManager.opt_fov + 5 + StateManager.uim.m_select_dir) % 5;
						StateManager.audio.PlayCue2D(83, 1f, 0f);
						GameManager.m_player_ship.AdjustFOV();
						break;
					case StateManager.BACK_INDEX:
						StateManager.ChangeMenuState(GameState.OPTIONS);
						StateManager.uim.DestroyAll();
						StateManager.audio.PlayCue2D(81, 1f, 0f);
						break;
					}
				}
				break;
			}
		}

		public void SoundOptionsUpdate()
		{
			StateManager.uim.MouseSelectUpdate();
			switch (StateManager.m_menu_sub_state)
			{
			case 0:
				if (StateManager.m_menu_state_timer > 0.5f)
				{
					StateManager.uim.CreateUIElement(UIManager.SCREEN_CENTER, UIManager.SORT_HIGH1, UIElementType.SOUND_MENU);
					StateManager.m_menu_sub_state = 1;
					this.SetDefaultSelection(0);
				}
				break;
			case 1:
				StateManager.uim.ControllerMenu();
				if (StateManager.uim.PushedSelect(StateManager.BACK_INDEX) || (StateManager.option_dir && StateManager.uim.PushedDir()))
				{
					switch (StateManager.uim.m_menu_selection)
					{
					case 0:
						// Volumes wrap over 0..10; the getters show each step as tens of percent,
						// so 9 reads as "90%" and 0 as "OFF".
						StateManager.opt_volume_sfx = (StateManager.opt_volume_sfx + 11 + StateManager.uim.m_select_dir) % 11;
						StateManager.audio.InitSFXVolumeLevels();
						StateManager.audio.PlayCue2D(83, 1f, 0f);
						break;
					case 1:
						StateManager.opt_volume_music = (StateManager.opt_volume_music + 11 + StateManager.uim.m_select_dir) % 11;
						StateManager.audio.InitMusicVolume();
						// After the music volume is reinitialized the current track is played
						// again so the new level is heard at once.
						StateManager.audio.PlayCurrentTrack();
						StateManager.audio.PlayCue2D(83, 1f, 0f);
						break;
					case StateManager.BACK_INDEX:
						StateManager.ChangeMenuState(GameState.OPTIONS);
						StateManager.uim.DestroyAll();
						StateManager.audio.PlayCue2D(81, 1f, 0f);
						break;
					}
				}
				break;
			}
		}

		/// <summary>
		/// Records the level range for the run and resets the player ship before gameplay starts at
		/// the first level.
		/// </summary>
		private static void StartNewGame(int start_level, int end_level)
		{
			StateManager.m_starting_level = start_level;
			StateManager.m_ending_level = end_level;
			PlayerShip.InitializeForNewGame();
			StateManager.StartGameplay(start_level, false);
		}

		/// <summary>
		/// Requests the scene load, then queues GAMEPLAY with setup sub-state 0. ChangeMenuState
		/// pauses the game when it is called during GAMEPLAY, so the unpause and time scale lines
		/// must stay after that call to win.
		/// </summary>
		public static void StartGameplay(int start_level, bool dontload = false)
		{
			Debug.Log("Starting gameplay");
			StateManager.uim.ShowBackground(BackgroundImages.LOADING);
			if (!dontload)
			{
				// Application.LoadLevel finishes the load at the end of the frame, so the loading
				// background shown above stays up while the new scene loads.
				Application.LoadLevel(start_level);
			}
			StateManager.ChangeMenuState(GameState.GAMEPLAY);
			StateManager.m_sub_state = 0;
			StateManager.m_state_timer = 0f;
			Time.timeScale = 1f;
			StateManager.m_paused = false;
			StateManager.m_was_paused = true;
			// Camera settings apply only when a player ship exists; GameplayUpdate applies them
			// again on its first running frame.
			StateManager.SetCameraGraphics();
		}

		/// <summary>
		/// Removes both HUD elements, stops game time and resets the menu sub-state and timer so
		/// the pause, game over or options handler starts by building its menu. The challenge best
		/// is recorded at every pause.
		/// </summary>
		public static void MakeGamePause()
		{
			StateManager.uim.DestroyType(UIElementType.HUD);
			StateManager.uim.DestroyType(UIElementType.HUD_DAMAGE);
			Time.timeScale = 0f;
			StateManager.m_paused = true;
			StateManager.m_was_paused = true;
			StateManager.m_menu_sub_state = 0;
			StateManager.m_menu_state_timer = 0f;
			StateManager.MaybeUpdateChallengeScore();
		}

		/// <summary>
		/// Only challenge mode records scores, keeping the larger of the stored best and this run's
		/// kills in the table for the difficulty: NORMAL (1) or HARD (2). On EASY nothing is
		/// stored. For example, a best of 12 and 15 kills stores 15; the tables reach storage only
		/// through SavePreferences.
		/// </summary>
		public static void MaybeUpdateChallengeScore()
		{
			if (StateManager.m_challenge_mode)
			{
				if (GameManager.m_difficulty_level == 1)
				{
					StateManager.m_challenge_best[StateManager.m_challenge_index] = Mathf.Max(StateManager.m_challenge_best[StateManager.m_challenge_index], StateManager.m_challenge_robots_destroyed);
				}
				else if (GameManager.m_difficulty_level == 2)
				{
					StateManager.m_challenge_best_hard[StateManager.m_challenge_index] = Mathf.Max(StateManager.m_challenge_best_hard[StateManager.m_challenge_index], StateManager.m_challenge_robots_destroyed);
				}
			}
		}

		/// <summary>
		/// The HUD is recreated only if it is gone, using the same sort layers as gameplay setup.
		/// The cursor is captured here only when the mouse option is on; Update then keeps it set
		/// on each frame.
		/// </summary>
		public static void UnPauseGameplay()
		{
			if (!StateManager.uim.TypeExists(UIElementType.HUD))
			{
				StateManager.uim.CreateUIElement(UIManager.SCREEN_CENTER, UIManager.SORT_LOW2, UIElementType.HUD);
				StateManager.uim.CreateUIElement(UIManager.SCREEN_CENTER, UIManager.SORT_LOW1, UIElementType.HUD_DAMAGE);
			}
			Time.timeScale = 1f;
			StateManager.m_paused = false;
			if (StateManager.opt_use_mouse > 0)
			{
				Cursor.lockState = CursorLockMode.Locked;
				Cursor.visible = false;
			}
			StateManager.m_was_paused = true;
		}

		/// <summary>
		/// Any negative idx falls back to the current challenge index; index 0 gives the first name
		/// and any other value the second.
		/// </summary>
		public static string GetChallengeLevel(int idx = -1)
		{
			if (idx < 0)
			{
				idx = StateManager.m_challenge_index;
			}
			if (idx == 0)
			{
				return "CAVERNS";
			}
			return "FOUNDRY";
		}

		/// <summary>
		/// While unpaused, m_sub_state runs setup (0), normal play (1) and the self-destruct
		/// countdown (2). While paused, a dead ship goes to the completion screen if the escape
		/// sequence was running and to the game over menu otherwise; a live ship goes to the pause
		/// menu.
		/// </summary>
		public void GameplayUpdate()
		{
			if (!StateManager.m_paused)
			{
				GameManager.HUDMessageUpdateTimer();
				switch (StateManager.m_sub_state)
				{
				case 0:
					StateManager.audio.PlayMusic(0, false);
					// HUD elements use the low sort layers so that menus made with SORT_HIGH1 draw
					// above them.
					StateManager.uim.CreateUIElement(UIManager.SCREEN_CENTER, UIManager.SORT_LOW2, UIElementType.HUD);
					StateManager.uim.CreateUIElement(UIManager.SCREEN_CENTER, UIManager.SORT_LOW1, UIElementType.HUD_DAMAGE);
					StateManager.uim.HideBackground();
					StateManager.m_sub_state = 1;
					StateManager.m_must_escape = false;
					// Resets the countdown: 10 numbers to announce and SELF_DESTRUCT_TIME (45 s)
					// on the timer.
					StateManager.m_escape_count = 10;
					StateManager.m_escape_timer = StateManager.SELF_DESTRUCT_TIME;
					GameManager.ClearHUD();
					if (StateManager.m_challenge_mode_must_init)
					{
						Robot.InitChallengeMode();
					}
					else
					{
						Robot.NotChallengeMode();
					}
					StateManager.m_challenge_robots_destroyed = 0;
					// Cleared so that sub-state 1 applies the camera settings once, on its first
					// frame after setup.
					StateManager.m_camera_settings = false;
					StateManager.SR_TIME = 0f;
					break;
				case 1:
					if (!StateManager.m_camera_settings)
					{
						StateManager.m_camera_settings = true;
						StateManager.SetCameraGraphics();
					}
					// SR_TIME adds only scaled game time, and only in sub-state 1, so it counts
					// time played since setup.
					StateManager.SR_TIME += RUtility.FRAMETIME_GAME;
					// m_bonus_vortex is saved with the preferences, so once unlocked this never
					// fires again, not even in later sessions. It also needs challenge mode, a
					// difficulty above EASY and at least 20 kills.
					if (!StateManager.m_bonus_vortex && StateManager.m_challenge_mode && GameManager.m_difficulty_level > 0 && StateManager.m_challenge_robots_destroyed >= 20)
					{
						this.UnlockVortex();
					}
					if (StateManager.m_must_escape)
					{
						// Entering the countdown restarts the timer at the full 45 s, whatever it
						// held before.
						StateManager.m_sub_state = 2;
						StateManager.m_escape_timer = StateManager.SELF_DESTRUCT_TIME;
						GameManager.AddHUDMessage("SELF DESTRUCT SEQUENCE ACTIVATED!");
						StateManager.audio.PlayCue2D(85, 1f, 0f);
					}
					break;
				case 2:
					// Each number is announced when the truncated timer drops below the count.
					// "10!" comes as the timer falls below 10, so the first 35 s are silent, and
					// "1!" comes below 1. The cue index is 86 plus the number announced (96 down
					// to 87).
					StateManager.m_escape_timer -= RUtility.FRAMETIME_GAME;
					if ((int)StateManager.m_escape_timer < StateManager.m_escape_count && StateManager.m_escape_count > 0)
					{
						StateManager.audio.PlayCue2D(86 + StateManager.m_escape_count, 1f, 0f);
						GameManager.AddHUDMessage(StateManager.m_escape_count + "!");
						StateManager.m_escape_count--;
						// The count has already been lowered, so the extra cue plays quietly after
						// "10!" to "6!" (volume about 1 - 9.99 / 11 = 0.09 rising to about 0.46),
						// at full volume after "5!", and not at all for "4!" to "1!".
						if (StateManager.m_escape_count > 4)
						{
							StateManager.audio.PlayCue2D(84, 1f - StateManager.m_escape_timer / 11f, 0f);
						}
						else if (StateManager.m_escape_count == 4)
						{
							StateManager.audio.PlayCue2D(84, 1f, 0f);
						}
					}
					else if (StateManager.m_escape_count == 0 && StateManager.m_escape_timer < 0f)
					{
						StateManager.audio.PlayCue2D(86, 1f, 0f);
						GameManager.m_player_ship.m_dying = true;
						GameManager.m_player_ship.m_dying_timer = 0f;
						StateManager.m_escape_count = -1;
					}
					break;
				}
			}
			else if (GameManager.m_player_ship.m_dead)
			{
				if (StateManager.m_must_escape)
				{
					this.UpsellUpdate(true);
				}
				else
				{
					this.GameOverUpdate();
				}
			}
			else
			{
				this.PausedUpdate();
			}
		}

		public void UnlockVortex()
		{
			// The unlock flag is written to storage with the other preferences on the next
			// SavePreferences call.
			StateManager.m_bonus_vortex = true;
			GameManager.PopupMessage("A SECRET WEAPON! VORTEX UNLOCKED!", "20 ROBOTS DESTROYED!", -150f, 8f, true);
			GameManager.m_player_ship.UnlockWeapon(WeaponType.VORTEX, false);
		}

		public void PausedUpdate()
		{
			StateManager.uim.MouseSelectUpdate();
			// Forced on each paused frame so Update's fade keeps running even when options were
			// not opened in game.
			this.m_pause_fade_music = true;
			// Stops controller rumble on each paused frame so nothing started before the pause
			// keeps going.
			Controls.VibrateStick(0f, 0f);
			switch (StateManager.m_menu_sub_state)
			{
			case 0:
				StateManager.uim.CreateUIElement(UIManager.SCREEN_CENTER, UIManager.SORT_HIGH1, UIElementType.PAUSE_MENU);
				this.SetDefaultSelection(0);
				StateManager.m_menu_sub_state = 1;
				break;
			case 1:
				StateManager.uim.ControllerMenu();
				// Selections handled: 0 resumes after 0.5 s, 1 opens in-game options and 10 quits
				// to the main menu after 0.5 s; other values do nothing.
				if (StateManager.uim.PushedSelect(0))
				{
					switch (StateManager.uim.m_menu_selection)
					{
					case 0:
						StateManager.m_menu_state_timer = 0f;
						StateManager.m_menu_sub_state = 2;
						StateManager.uim.DestroyAll();
						StateManager.audio.PlayCue2D(81, 1f, 0f);
						break;
					case 1:
						StateManager.uim.DestroyAll();
						// Makes the options menu return to GAMEPLAY and keeps the music fade on
						// while options are open.
						this.m_options_ingame = true;
						StateManager.ChangeMenuState(GameState.OPTIONS);
						StateManager.audio.PlayCue2D(81, 1f, 0f);
						break;
					case 10:
						// Quitting saves settings and challenge bests, then stops sounds, shakes,
						// projectiles and effects before the 0.5 s wait.
						StateManager.SavePreferences();
						StateManager.uim.DestroyAll();
						GameManager.m_audio_layer.KillAllSounds();
						GameManager.m_shake_manager.KillAllShakes();
						GameManager.KillAllProjectilesAndEffects();
						StateManager.m_menu_state_timer = 0f;
						StateManager.m_menu_sub_state = 3;
						StateManager.audio.PlayCue2D(81, 1f, 0f);
						break;
					}
				}
				break;
			case 2:
				if (StateManager.m_menu_state_timer > 0.5f)
				{
					StateManager.UnPauseGameplay();
				}
				break;
			case 3:
				if (StateManager.m_menu_state_timer > 0.5f)
				{
					StateManager.ChangeMenuState(GameState.MAIN_MENU);
				}
				break;
			}
		}

		/// <summary>
		/// Runs while paused with a dead ship. Retry reloads the current scene, 1 opens in-game
		/// options and 10 goes back to the main menu after 0.5 s.
		/// </summary>
		private void GameOverUpdate()
		{
			StateManager.uim.MouseSelectUpdate();
			switch (StateManager.m_menu_sub_state)
			{
			case 0:
				StateManager.uim.CreateUIElement(UIManager.SCREEN_CENTER, UIManager.SORT_HIGH1, UIElementType.DEATH_MENU);
				this.SetDefaultSelection(0);
				StateManager.m_menu_sub_state = 1;
				break;
			case 1:
				StateManager.uim.ControllerMenu();
				if (StateManager.uim.PushedSelect(0))
				{
					switch (StateManager.uim.m_menu_selection)
					{
					case 0:
						StateManager.SavePreferences();
						StateManager.m_menu_state_timer = 0f;
						StateManager.m_menu_sub_state = 2;
						// Resetting the gameplay sub-state to 0 makes the setup step run again
						// once the game is unpaused, which rebuilds the HUD and resets the escape
						// and challenge counters.
						StateManager.m_sub_state = 0;
						StateManager.uim.DestroyAll();
						GameManager.m_audio_layer.KillAllSounds();
						GameManager.m_shake_manager.KillAllShakes();
						GameManager.KillAllProjectilesAndEffects();
						StateManager.audio.PlayCue2D(81, 1f, 0f);
						if (StateManager.m_challenge_mode)
						{
							Robot.InitChallengeMode();
						}
						PlayerShip.InitializeForNewGame();
						// Reloads the scene already loaded, so the retry repeats the current level
						// rather than the start of the chosen range.
						Application.LoadLevel(Application.loadedLevel);
						break;
					case 1:
						StateManager.uim.DestroyAll();
						this.m_options_ingame = true;
						StateManager.ChangeMenuState(GameState.OPTIONS);
						StateManager.audio.PlayCue2D(81, 1f, 0f);
						break;
					case 10:
						StateManager.uim.DestroyAll();
						StateManager.m_menu_state_timer = 0f;
						StateManager.m_menu_sub_state = 3;
						GameManager.m_audio_layer.KillAllSounds();
						GameManager.m_shake_manager.KillAllShakes();
						GameManager.KillAllProjectilesAndEffects();
						StateManager.audio.PlayCue2D(81, 1f, 0f);
						break;
					}
				}
				break;
			case 2:
				// Retry waits only 0.1 s, less than the other exits, before unpausing.
				if (StateManager.m_menu_state_timer > 0.1f)
				{
					StateManager.UnPauseGameplay();
				}
				break;
			case 3:
				if (StateManager.m_menu_state_timer > 0.5f)
				{
					StateManager.ChangeMenuState(GameState.MAIN_MENU);
				}
				break;
			}
		}

		/// <summary>
		/// Applies the stored graphics settings at startup. The camera part does nothing until a
		/// player ship exists, which is why StartGameplay and GameplayUpdate apply it again.
		/// </summary>
		public static void SetAllGraphicsSettings()
		{
			StateManager.SetTextureLevel(StateManager.gfx_tex_level);
			StateManager.SetAniFilter(StateManager.gfx_ani_filter == 1);
			StateManager.SetVSync(StateManager.gfx_vsync == 1);
			LightShafts.DISABLED = (StateManager.gfx_light_shafts == 0);
			StateManager.SetCameraGraphics();
		}

		/// <summary>
		/// The three camera options are passed as booleans from their 0/1 fields, and the call is
		/// skipped when there is no player ship.
		/// </summary>
		public static void SetCameraGraphics()
		{
			if (GameManager.m_player_ship != null)
			{
				GameManager.m_player_ship.SetCameraGraphicsSettings(StateManager.gfx_ssao == 1, StateManager.gfx_smaa == 1, StateManager.gfx_post == 1);
			}
		}

		public static void SetTextureLevel(int level)
		{
			// Level 2 (HIGH) gives a texture limit of 0 for full-size textures, and level 0 (LOW)
			// gives 2, which Unity uses to drop two mip levels.
			QualitySettings.masterTextureLimit = 2 - level;
		}

		public static void SetAniFilter(bool enable)
		{
			QualitySettings.anisotropicFiltering = ((!enable) ? AnisotropicFiltering.Disable : AnisotropicFiltering.Enable);
		}

		public static void SetVSync(bool enable)
		{
			// In the editor vSync is left as it is; in a build 1 syncs to every vertical blank and
			// 0 turns it off.
			if (!Application.isEditor)
			{
				QualitySettings.vSyncCount = ((!enable) ? 0 : 1);
			}
		}

		/// <summary>
		/// The label getters map the stored option numbers to menu text; a value outside the
		/// handled cases, for example one read from storage, shows as "UNKNOWN".
		/// </summary>
		public static string GetDifficultyLevel()
		{
			switch (GameManager.m_difficulty_level)
			{
			case 0:
				return "EASY";
			case 1:
				return "NORMAL";
			case 2:
				return "HARD";
			default:
				return "UNKNOWN";
			}
		}

		public static string GetOptionAutoLeveling()
		{
			switch (StateManager.opt_auto_leveling)
			{
			case 0:
				return "OFF";
			case 1:
				return "WEAK";
			case 2:
				return "NORMAL";
			case 3:
				return "STRONG";
			default:
				return "UNKNOWN";
			}
		}

		public static string GetOptionAimAssist()
		{
			switch (StateManager.opt_aim_assist)
			{
			case 0:
				return "OFF";
			case 1:
				return "ON";
			default:
				return "UNKNOWN";
			}
		}

		public static string GetMouseEnabled()
		{
			switch (StateManager.opt_use_mouse)
			{
			case 0:
				return "OFF";
			case 1:
				return "ON";
			default:
				return "UNKNOWN";
			}
		}

		public static string GetVibration()
		{
			switch (StateManager.opt_use_vibration)
			{
			case 0:
				return "OFF";
			case 1:
				return "ON";
			default:
				return "UNKNOWN";
			}
		}

		public static string GetMouseInvert()
		{
			switch (StateManager.opt_invert_mouse)
			{
			case 0:
				return "OFF";
			case 1:
				return "ON";
			default:
				return "UNKNOWN";
			}
		}

		public static string GetMouseSmooth()
		{
			switch (StateManager.opt_mouse_smooth)
			{
			case 0:
				return "OFF";
			case 1:
				return "WEAK";
			case 2:
				return "NORMAL";
			case 3:
				return "STRONG";
			default:
				return "UNKNOWN";
			}
		}

		public static string GetMouseRoll()
		{
			switch (StateManager.opt_mouse_roll)
			{
			case 0:
				return "OFF";
			case 1:
				return "WEAK";
			case 2:
				return "NORMAL";
			case 3:
				return "STRONG";
			default:
				return "UNKNOWN";
			}
		}

		public static string GetMouseLimit()
		{
			switch (StateManager.opt_mouse_limit)
			{
			case 0:
				return "OFF";
			case 1:
				return "WEAK";
			case 2:
				return "NORMAL";
			default:
				return "UNKNOWN";
			}
		}

		public static string GetDeadzone()
		{
			switch (StateManager.opt_deadzone)
			{
			case 0:
				return "SMALLEST";
			case 1:
				return "SMALL";
			case 2:
				return "MEDIUM";
			case 3:
				return "LARGE";
			case 4:
				return "LARGEST";
			default:
				return "UNKNOWN";
			}
		}

		public static string GetJoySensitivity()
		{
			switch (StateManager.opt_joy_sensitivity)
			{
			case 0:
				return "NORMAL";
			case 1:
				return "HIGH";
			case 2:
				return "HIGHER";
			case 3:
				return "HIGHEST";
			default:
				return "UNKNOWN";
			}
		}

		/// <summary>
		/// Index 0 to 4 gives 68 to 76 degrees; the default 2 reads "72 DEGREES".
		/// </summary>
		public static string GetFOV()
		{
			return (68 + StateManager.opt_fov * 2).ToString() + " DEGREES";
		}

		public static string GetSoundFXVolume()
		{
			if (StateManager.opt_volume_sfx > 0)
			{
				// The digit and the appended "0%" together give tens of percent: 7 becomes "70%"
				// and 10 becomes "100%".
				return StateManager.opt_volume_sfx.ToString() + "0%";
			}
			return "OFF";
		}

		public static string GetMusicVolume()
		{
			if (StateManager.opt_volume_music > 0)
			{
				return StateManager.opt_volume_music.ToString() + "0%";
			}
			return "OFF";
		}

		public static string GetTextureLevel()
		{
			switch (StateManager.gfx_tex_level)
			{
			case 0:
				return "LOW";
			case 1:
				return "MEDIUM";
			case 2:
				return "HIGH";
			default:
				return "UNKNOWN";
			}
		}

		public static string GetToggleSetting(int setting)
		{
			switch (setting)
			{
			case 0:
				return "OFF";
			case 1:
				return "ON";
			default:
				return "UNKNOWN";
			}
		}

		/// <summary>
		/// Shows the raw sensitivity, 1 to 100 when it has been set through AdjustSensitivity.
		/// </summary>
		public static string GetMouseSensX()
		{
			return StateManager.opt_mouse_sens_x.ToString();
		}

		public static string GetMouseSensY()
		{
			return StateManager.opt_mouse_sens_y.ToString();
		}

		/// <summary>
		/// Each key falls back to the field's current value, so on the first run or for a missing
		/// key the field keeps its declared default. Values are read as stored, with no range
		/// check.
		/// </summary>
		public static void LoadPreferences()
		{
			StateManager.opt_auto_leveling = StateManager.LocalGetInt("O_AUTO_LEVEL", StateManager.opt_auto_leveling);
			StateManager.opt_aim_assist = StateManager.LocalGetInt("O_AIM_ASSIST", StateManager.opt_aim_assist);
			StateManager.opt_use_mouse = StateManager.LocalGetInt("O_USE_MOUSE", StateManager.opt_use_mouse);
			StateManager.opt_invert_mouse = StateManager.LocalGetInt("O_INVERT_MOUSE", StateManager.opt_invert_mouse);
			StateManager.opt_use_vibration = StateManager.LocalGetInt("O_USE_VIBRATION", StateManager.opt_use_vibration);
			StateManager.opt_mouse_sens_x = StateManager.LocalGetInt("O_MOUSE_SENS_X", StateManager.opt_mouse_sens_x);
			StateManager.opt_mouse_sens_y = StateManager.LocalGetInt("O_MOUSE_SENS_Y", StateManager.opt_mouse_sens_y);
			StateManager.opt_mouse_smooth = StateManager.LocalGetInt("O_MOUSE_SMOOTH", StateManager.opt_mouse_smooth);
			StateManager.opt_mouse_limit = StateManager.LocalGetInt("O_MOUSE_LIMIT", StateManager.opt_mouse_limit);
			StateManager.opt_mouse_roll = StateManager.LocalGetInt("O_MOUSE_ROLL", StateManager.opt_mouse_roll);
			StateManager.opt_deadzone = StateManager.LocalGetInt("O_DEADZONE", StateManager.opt_deadzone);
			StateManager.opt_joy_sensitivity = StateManager.LocalGetInt("O_JOY_SENSITIVITY", StateManager.opt_joy_sensitivity);
			StateManager.opt_fov = StateManager.LocalGetInt("O_FOV", StateManager.opt_fov);
			StateManager.opt_volume_sfx = StateManager.LocalGetInt("O_VOLUME_SFX", StateManager.opt_volume_sfx);
			StateManager.opt_volume_music = StateManager.LocalGetInt("O_VOLUME_MUSIC", StateManager.opt_volume_music);
			StateManager.m_bonus_vortex = StateManager.LocalGetBool("BONUS_VORTEX", StateManager.m_bonus_vortex);
			// Challenge keys get the level index appended, giving CHAL_NORMAL0, CHAL_NORMAL1,
			// CHAL_HARD0 and CHAL_HARD1 for the two levels.
			for (int i = 0; i < StateManager.NUM_CHALLENGE_LEVELS; i++)
			{
				StateManager.m_challenge_best[i] = StateManager.LocalGetInt("CHAL_NORMAL" + i.ToString(), StateManager.m_challenge_best[i]);
				StateManager.m_challenge_best_hard[i] = StateManager.LocalGetInt("CHAL_HARD" + i.ToString(), StateManager.m_challenge_best_hard[i]);
			}
			StateManager.gfx_ssao = StateManager.LocalGetInt("GFX_SSAO", StateManager.gfx_ssao);
			StateManager.gfx_smaa = StateManager.LocalGetInt("GFX_SMAA", StateManager.gfx_smaa);
			StateManager.gfx_post = StateManager.LocalGetInt("GFX_POST", StateManager.gfx_post);
			StateManager.gfx_tex_level = StateManager.LocalGetInt("GFX_TEX_LEVEL", StateManager.gfx_tex_level);
			StateManager.gfx_ani_filter = StateManager.LocalGetInt("GFX_ANI_FILTER", StateManager.gfx_ani_filter);
			StateManager.gfx_vsync = StateManager.LocalGetInt("GFX_VSYNC", StateManager.gfx_vsync);
			StateManager.gfx_light_shafts = StateManager.LocalGetInt("GFX_LIGHT_SHAFTS", StateManager.gfx_light_shafts);
		}

		/// <summary>
		/// Writes the same keys that LoadPreferences reads, so a new setting needs a matching line
		/// in both; Flush is called once after all values are set.
		/// </summary>
		public static void SavePreferences()
		{
			StateManager.LocalSetInt("O_AUTO_LEVEL", StateManager.opt_auto_leveling);
			StateManager.LocalSetInt("O_AIM_ASSIST", StateManager.opt_aim_assist);
			StateManager.LocalSetInt("O_USE_MOUSE", StateManager.opt_use_mouse);
			StateManager.LocalSetInt("O_INVERT_MOUSE", StateManager.opt_invert_mouse);
			StateManager.LocalSetInt("O_USE_VIBRATION", StateManager.opt_use_vibration);
			StateManager.LocalSetInt("O_MOUSE_SENS_X", StateManager.opt_mouse_sens_x);
			StateManager.LocalSetInt("O_MOUSE_SENS_Y", StateManager.opt_mouse_sens_y);
			StateManager.LocalSetInt("O_MOUSE_SMOOTH", StateManager.opt_mouse_smooth);
			StateManager.LocalSetInt("O_MOUSE_LIMIT", StateManager.opt_mouse_limit);
			StateManager.LocalSetInt("O_MOUSE_ROLL", StateManager.opt_mouse_roll);
			StateManager.LocalSetInt("O_DEADZONE", StateManager.opt_deadzone);
			StateManager.LocalSetInt("O_JOY_SENSITIVITY", StateManager.opt_joy_sensitivity);
			StateManager.LocalSetInt("O_FOV", StateManager.opt_fov);
			StateManager.LocalSetInt("O_VOLUME_SFX", StateManager.opt_volume_sfx);
			StateManager.LocalSetInt("O_VOLUME_MUSIC", StateManager.opt_volume_music);
			StateManager.LocalSetBool("BONUS_VORTEX", StateManager.m_bonus_vortex);
			for (int i = 0; i < StateManager.NUM_CHALLENGE_LEVELS; i++)
			{
				StateManager.LocalSetInt("CHAL_NORMAL" + i.ToString(), StateManager.m_challenge_best[i]);
				StateManager.LocalSetInt("CHAL_HARD" + i.ToString(), StateManager.m_challenge_best_hard[i]);
			}
			StateManager.LocalSetInt("GFX_SSAO", StateManager.gfx_ssao);
			StateManager.LocalSetInt("GFX_SMAA", StateManager.gfx_smaa);
			StateManager.LocalSetInt("GFX_POST", StateManager.gfx_post);
			StateManager.LocalSetInt("GFX_TEX_LEVEL", StateManager.gfx_tex_level);
			StateManager.LocalSetInt("GFX_ANI_FILTER", StateManager.gfx_ani_filter);
			StateManager.LocalSetInt("GFX_VSYNC", StateManager.gfx_vsync);
			StateManager.LocalSetInt("GFX_LIGHT_SHAFTS", StateManager.gfx_light_shafts);
			GamePreferences.Flush();
		}

		/// <summary>
		/// The Local getters return the stored value only when the key exists and otherwise return
		/// the caller's default.
		/// </summary>
		public static long LocalGetLong(string s, long default_value)
		{
			if (GamePreferences.HasKey(s))
			{
				return GamePreferences.GetLong(s);
			}
			return default_value;
		}

		public static int LocalGetInt(string s, int default_value)
		{
			if (GamePreferences.HasKey(s))
			{
				return GamePreferences.GetInt(s);
			}
			return default_value;
		}

		public static float LocalGetFloat(string s, float default_value)
		{
			if (GamePreferences.HasKey(s))
			{
				return GamePreferences.GetFloat(s);
			}
			return default_value;
		}

		/// <summary>
		/// The default is passed to GamePreferences instead of being chosen here after a key check.
		/// </summary>
		public static string LocalGetString(string s, string default_value)
		{
			return GamePreferences.GetString(s, default_value);
		}

		public static bool LocalGetBool(string s, bool default_value)
		{
			if (GamePreferences.HasKey(s))
			{
				return GamePreferences.GetBool(s);
			}
			return default_value;
		}

		public static void LocalSetLong(string s, long new_value)
		{
			GamePreferences.SetLong(s, new_value);
		}

		public static void LocalSetInt(string s, int new_value)
		{
			GamePreferences.SetInt(s, new_value);
		}

		public static void LocalSetFloat(string s, float new_value)
		{
			GamePreferences.SetFloat(s, new_value);
		}

		public static void LocalSetString(string s, string new_value)
		{
			GamePreferences.SetString(s, new_value);
		}

		public static void LocalSetBool(string s, bool new_value)
		{
			GamePreferences.SetBool(s, new_value);
		}

		/// <summary>
		/// Selection value for every menu's Back entry; the load-level list also offsets its
		/// entries from it (101 and up).
		/// </summary>
		public const int BACK_INDEX = 100;

		/// <summary>
		/// Binding rows at or above this value are the alternate column; the remainder gives the
		/// input index.
		/// </summary>
		public const int ALT_CONTROL = 50;

		/// <summary>
		/// Sizes both challenge best tables and the loops that load and save them.
		/// </summary>
		public const int NUM_CHALLENGE_LEVELS = 2;

		public static GameState m_game_state;

		/// <summary>
		/// A state is queued here by ChangeMenuState and copied into m_game_state at the start of
		/// the next Update.
		/// </summary>
		public static GameState m_next_game_state;

		/// <summary>
		/// Gameplay phase: 0 setup, 1 running, 2 self-destruct countdown.
		/// </summary>
		public static int m_sub_state = 0;

		/// <summary>
		/// Advances with scaled time, so it stops while paused.
		/// </summary>
		public static float m_state_timer = 0f;

		/// <summary>
		/// Step within the current menu handler; reset to 0 on each state change and on pause.
		/// </summary>
		public static int m_menu_sub_state = 0;

		public static int m_menu_micro_state = 0;

		/// <summary>
		/// Advances with unscaled time and is reset by ChangeMenuState and by handlers before their
		/// delayed steps; the 0.5 s and 1 s waits compare against it.
		/// </summary>
		public static float m_menu_state_timer = 0f;

		/// <summary>
		/// Starts true so nothing counts as unpaused gameplay until StartGameplay clears it.
		/// </summary>
		public static bool m_paused = true;

		public static bool m_was_paused = true;

		private static GameManager gm;
		
		private static UIManager uim;
		
		public static UnityAudioLayer audio;

		public static int PRACTICE_LEVEL = 1;

		public static int REACTOR_LEVEL_FIRST = 2;

		public static int REACTOR_LEVEL_LAST = 3;

		/// <summary>
		/// Static initializers run in textual order, so this reads REACTOR_LEVEL_LAST after it is
		/// set: CHALLENGE_LEVEL is 4 and CHALLENGE_LEVEL2 is 5.
		/// </summary>
		public static int CHALLENGE_LEVEL = StateManager.REACTOR_LEVEL_LAST + 1;

		public static int CHALLENGE_LEVEL2 = StateManager.CHALLENGE_LEVEL + 1;

		/// <summary>
		/// Filled each time the load-level screen opens, with one name per build scene after index
		/// 0.
		/// </summary>
		public static string[] m_available_levels = null;
		
		/// <summary>
		/// Bounds of the visible four-entry page of the load-level list, as indices into
		/// m_available_levels.
		/// </summary>
		public static int m_loadlevel_first;
		
		public static int m_loadlevel_last;

		/// <summary>
		/// Build index range picked by the level select; the difficulty screen passes it to
		/// StartNewGame.
		/// </summary>
		private static int m_level_to_load;

		private static int m_level_last;

		public static string control_remap_name;

		/// <summary>
		/// Set when a capture starts; used to write the new binding and to restore the highlighted
		/// row when the capture ends.
		/// </summary>
		public static int control_remap_index;

		public static bool control_remap_alt;

		/// <summary>
		/// When true, direction presses on option rows act like a confirm with m_select_dir as the
		/// step.
		/// </summary>
		public static bool option_dir = false;

		public static int opt_auto_leveling = 2;

		public static int opt_aim_assist = 1;

		public static int opt_use_vibration = 1;

		public static int opt_invert_mouse = 1;

		public static int opt_use_mouse = 0;

		/// <summary>
		/// Mouse sensitivity on both axes; AdjustSensitivity keeps it within 1..100, and the
		/// default 20 lies in the range that steps by one.
		/// </summary>
		public static int opt_mouse_sens_x = 20;

		public static int opt_mouse_sens_y = 20;

		public static int opt_mouse_smooth = 1;

		public static int opt_mouse_roll = 1;

		public static int opt_mouse_limit;

		public static int opt_deadzone;

		public static int opt_joy_sensitivity = 0;

		/// <summary>
		/// FOV index 0..4; GetFOV shows it as 68 + 2 * index degrees.
		/// </summary>
		public static int opt_fov = 2;

		/// <summary>
		/// Volumes in tenths, 0..10, where 0 reads as "OFF".
		/// </summary>
		public static int opt_volume_sfx = 9;

		public static int opt_volume_music = 7;

		public static int gfx_ssao = 1;

		public static int gfx_smaa = 1;

		public static int gfx_post = 1;

		/// <summary>
		/// Texture level 0..2 (LOW, MEDIUM, HIGH); the other gfx fields are 0/1 toggles.
		/// </summary>
		public static int gfx_tex_level = 2;

		public static int gfx_ani_filter = 1;

		public static int gfx_vsync = 1;

		public static int gfx_light_shafts = 1;

		public bool m_options_ingame;

		/// <summary>
		/// Per-instance music fade: the flag chooses the direction and the amount moves within 0..1
		/// in Update.
		/// </summary>
		public bool m_pause_fade_music;

		public float m_pause_fade_amount;

		/// <summary>
		/// First and last build index of the current run, recorded by StartNewGame.
		/// </summary>
		public static int m_starting_level;

		public static int m_ending_level;

		/// <summary>
		/// Read in gameplay sub-state 1 to start the countdown, and after death to choose the
		/// completion screen over the game over menu.
		/// </summary>
		public static bool m_must_escape = false;

		public static float m_escape_timer = 45f;

		/// <summary>
		/// Number still to announce in the countdown; -1 after the final step so that it runs only
		/// once.
		/// </summary>
		public static int m_escape_count = 10;

		public static float SELF_DESTRUCT_TIME = 45f;

		public static bool m_challenge_mode_must_init = false;
		
		public static bool m_challenge_mode = false;
		
		/// <summary>
		/// Compared with 20 for the vortex unlock and stored as the challenge best on pause.
		/// </summary>
		public static int m_challenge_robots_destroyed = 0;
		
		public static int m_challenge_max_robots = 2;
		
		/// <summary>
		/// Best kills per challenge level on NORMAL and HARD, indexed by m_challenge_index.
		/// </summary>
		public static int[] m_challenge_best = new int[StateManager.NUM_CHALLENGE_LEVELS];
		
		public static int[] m_challenge_best_hard = new int[StateManager.NUM_CHALLENGE_LEVELS];
		
		public static int m_challenge_index = 0;

		public static bool m_bonus_vortex = false;

		/// <summary>
		/// False until gameplay sub-state 1 has applied the camera settings once after setup.
		/// </summary>
		public static bool m_camera_settings = false;

		public static float SR_TIME = 0f;
	}
}
