/*
 * Drives the whole game through GameHarness with simulated keys, mouse rows and a gamepad, and
 * checks start-up, menus, options, controls, pause, quitting and the data files read at start. The
 * helpers build on one another: Tap only presses keys, Go adds frames for a menu change,
 * ToMainMenu starts the game and leaves the teaser notice, and ToGameplay goes on to a practice
 * level on normal. Each test calls Start itself. Tests that restart with keepPreferences check
 * that what one run saved is read back on the next.
 */
using System.IO;
using System.Linq;
using Overload;
using UnityEngine;
using Xunit;
using static Tests.GameHarness;

namespace Tests
{
	/// <summary>
	/// Issue 4: the game started as the example starts it and worked by keys, mouse and gamepad.
	/// </summary>
	public class MenuTests
	{
		const KeyCode Up = KeyCode.UpArrow, Down = KeyCode.DownArrow, Enter = KeyCode.Return, Esc = KeyCode.Escape;

		/// <summary>
		/// Presses each key in order and runs no frames of its own, so several moves can land
		/// within one menu.
		/// </summary>
		static void Tap(params KeyCode[] keys)
		{
			foreach (var k in keys) Press(k);
		}

		// Taps the keys, then waits out the half second the state machine takes between menus.
		static void Go(params KeyCode[] keys)
		{
			Tap(keys);
			// Thirty frames make 0.5 s of game time (see the timing check below), so 35 frames
			// clear the half-second transition with a little to spare.
			Frames(35);
		}

		// The teaser notice comes after a second; Escape (menu back) leaves it for the main menu.
		static void ToMainMenu(bool keep = false, bool pad = false)
		{
			Start(keep, pad);
			// The teaser is not up after 60 frames but is after 65, so 65 frames is the shortest
			// safe wait.
			Frames(65);
			Go(Esc);
		}

		// Main menu → level select → practice → normal.
		static void ToGameplay(bool pad = false)
		{
			ToMainMenu(pad: pad);
			// The first Down on the unselected main menu lands on LEVEL SELECT. Down, Enter then
			// picks PRACTICE, and a bare Enter takes the preselected NORMAL.
			Go(Down, Enter);
			Go(Down, Enter);
			Go(Enter);
			// Two more frames let the level load, after which the state is GAMEPLAY.
			Frames(2);
		}

		static AudioSource[] Playing(string clip = null)
		{
			return GameHarness.Playing(clip);
		}

		// The rows without the selection mark.
		static string[] Texts(UIElementType type)
		{
			// Rows prefix the selected row with "> " and the others with two spaces. For example
			// "> Level 5" becomes "Level 5".
			return Rows(type).Select(r => r.TrimStart('>', ' ')).ToArray();
		}

		/// <summary>
		/// The music is the AudioSource on the game manager's audio layer object; several tests
		/// read its clip, volume and filter.
		/// </summary>
		static AudioSource Music { get { return GameManager.m_audio_layer.GetComponent<AudioSource>(); } }
		static string Prefs { get { return Path.Combine(DataFolder, "preferences.txt"); } }

		[Fact]
		public void StartUpBuildsTheManagersThenShowsTheTeaserNoticeAndTheMainMenu()
		{
			Start();
			Frames(1);
			Assert.Equal(4, EngineHost.AllGameObjects.Count(g => g.name.StartsWith("_container_")));
			Assert.Equal(128, GameManager.m_container_audio.transform.childCount);
			Assert.Equal(40, GameManager.m_proj_manager[(int)ProjType.IMPULSE].m_proj.Count(p => p.transform.parent == GameManager.m_container_projectiles.transform));
			var preset = GameManager.m_shake_manager.m_preset[(int)CameraShakeType.EXPLODE_SMALL];
			// Boxing the values into object arrays lets one assertion compare floats and an enum
			// together.
			Assert.Equal(new object[] { 0.5f, FallOffType.QUICK, 0.4f }, new object[] { preset.m_noise_props.falloff_time, preset.m_noise_props.falloff_type, preset.m_vibrate_left_str });
			// A clean start-up logs no unknown fields, missing data or exceptions.
			Assert.DoesNotContain(Log, l => l.StartsWith("UNKNOWN FIELD") || l.StartsWith("DATA NOT") || l.StartsWith("Exception"));
			Assert.Equal(2, GameManager.m_url.Count(u => u != null));
			Assert.Equal("PlayerShip", GameManager.m_player_ship.name);
			Assert.True(Music.isPlaying && Music.clip.name == "music_menu");

			// With the one frame above, this makes 60 frames, and the game is still in INIT.
			Frames(59);
			Assert.Equal(GameState.INIT, State);
			Frames(5);
			Assert.Equal(new[] { "PLAYABLE TEASER", "THIS IS AN EARLY TEASER OF THE GAME", "WHAT YOU SEE HERE IS NOT FINAL", "  CONTINUE" }, Rows(UIElementType.TEASER_WARNING));
			Assert.Equal("bg_main_menu", GameManager.m_url[(int)UIRenderLayer.BG].GetComponent<Renderer>().material.mainTexture.name);
			Go(Esc);
			Assert.Equal(GameState.MAIN_MENU, State);
			Assert.Equal(new[] { "MAIN MENU", "  LEVEL SELECT", "  OPTIONS", "  LOAD LEVEL", "  WEB PAGE", "  SEND FEEDBACK", "  EXIT" }, Rows(UIElementType.MAIN_MENU));
		}

		[Fact]
		public void MenusAreWorkedByKeysJoystickAndMouseAndMovesPlayTheClick()
		{
			ToMainMenu(pad: true);
			Go(Enter);
			Assert.Equal(GameState.MAIN_MENU, State);   // in mouse mode with nothing under the pointer nothing is chosen
			Tap(Down, Down);
			Assert.Equal("> OPTIONS", Selected(UIElementType.MAIN_MENU));
			Tap(Up);
			Assert.Equal("> LEVEL SELECT", Selected(UIElementType.MAIN_MENU));
			// Three moves (Down, Down, Up) give exactly three navigation clicks.
			Assert.Equal(3, Playing("click_nav").Length);

			// Stick down moves LEVEL SELECT to OPTIONS. The stick is centred for two frames so the
			// d-pad press that follows counts as a new move, onto LOAD LEVEL.
			Pad.SetAxis(1, -1f);   // left stick down
			Frames(2);
			Pad.SetAxis(1, 0f);
			Frames(2);
			PressButton(13);   // d-pad down
			Assert.Equal("> LOAD LEVEL", Selected(UIElementType.MAIN_MENU));
			// Button 0 chooses the selected row, as Enter does.
			PressButton(0);
			Assert.Equal(GameState.LOAD_LEVEL, State);

			Frames(35);
			// Hovering without a click selects the row and plays a single click.
			Mouse(102, click: false);
			Assert.Equal("> Level 2", Selected(UIElementType.LOAD_LEVEL_MENU));
			Assert.Single(Playing("click_nav"));
			Mouse(3);   // back
			Frames(35);
			Mouse(10);   // exit
			Frames(35);
			Assert.Equal("THANK YOU FOR PLAYING", Rows(UIElementType.UPSELL_MENU)[0]);
			Mouse(2);   // quit
			Assert.True(EngineHost.QuitRequested);
		}

		[Fact]
		public void LevelSelectAndDifficultyStartTheGameAndTheLoadLevelListPagesAndStartsALevel()
		{
			ToMainMenu();
			Go(Down, Enter);
			Assert.Equal(new[] { "LEVEL SELECT", "  PRACTICE", "  REACTOR", "  CHALLENGE CAVERNS: BEST 0 NORMAL, 0 HARD", "  CHALLENGE FOUNDRY: BEST 0 NORMAL, 0 HARD", "  BACK" }, Rows(UIElementType.LEVEL_SELECT_MENU));
			// Down, Down selects REACTOR, and the difficulty menu opens with NORMAL selected.
			Go(Down, Down, Enter);
			Assert.Equal("> NORMAL", Selected(UIElementType.DIFFICULTY_MENU));
			Go(Down, Enter);
			Frames(2);
			// Down from NORMAL gives difficulty level 2 and loads scene 2 at normal time scale.
			Assert.Equal(new object[] { GameState.GAMEPLAY, 2, 2, 1f }, new object[] { State, Application.loadedLevel, GameManager.m_difficulty_level, Time.timeScale });
			float time = Time.time;
			Frames(30);
			// Thirty frames advance Time.time by 0.5 s, so each frame is 1/60 s.
			Assert.Equal(time + 0.5f, Time.time, 3);
			Assert.StartsWith("HITPOINTS: ", Rows(UIElementType.HUD)[0]);

			ToMainMenu();
			Go(Down, Down, Down, Enter);
			// The list shows four levels a page, followed by the paging row and BACK.
			Assert.Equal(new[] { "LOAD LEVEL", "> Level 1", "  Level 2", "  Level 3", "  Level 4", "  PAGE DOWN", "  BACK" }, Rows(UIElementType.LOAD_LEVEL_MENU));
			Mouse(2);
			Assert.Equal(new[] { "LOAD LEVEL", "Level 5", "PAGE UP", "BACK" }, Texts(UIElementType.LOAD_LEVEL_MENU));
			Mouse(1);
			// After paging back, row 102 is Level 2 again, and clicking it loads scene 2.
			Mouse(102);
			Frames(2);
			Assert.Equal(new object[] { GameState.GAMEPLAY, 2 }, new object[] { State, Application.loadedLevel });

			// The closing screen's challenge mode starts the first challenge, also once the second was chosen.
			ToMainMenu();
			Go(Down, Enter);
			Mouse(3);   // challenge foundry
			Frames(35);
			Go(Esc);
			Frames(35);
			Go(Esc);
			Mouse(10);   // exit
			Frames(35);
			Mouse(3);   // challenge mode
			Frames(35);
			Mouse(1);   // normal
			Frames(35);
			// Scene 4 with CAVERNS confirms that the first challenge is used even though FOUNDRY
			// was chosen earlier.
			Assert.Equal(new object[] { GameState.GAMEPLAY, 4, "CAVERNS" }, new object[] { State, Application.loadedLevel, StateManager.GetChallengeLevel() });
		}

		[Fact]
		public void GraphicsAndSoundOptionsTakeEffectAndBackSavesThem()
		{
			ToMainMenu();
			Go(Down, Down, Enter);
			Go(Down, Enter);
			// Traced: Enter turns VSYNC off, then each Down, Enter turns off texture quality,
			// anisotropic filtering and ambient occlusion in turn. Four Downs reach FIELD OF VIEW,
			// and Enter sets it to 74.
			Tap(Enter, Down, Enter, Down, Enter, Down, Enter, Down, Down, Down, Down, Enter);
			Assert.Equal(new[] { "GRAPHICS", "  VSYNC: OFF", "  TEXTURE QUALITY: LOW", "  ANISOTROPIC FILTERING: OFF", "  AMBIENT OCCLUSION: OFF", "  ANTI-ALIASING: ON",
				"  POST EFFECTS: ON", "  LIGHT SHAFTS: ON", "> FIELD OF VIEW: 74 DEGREES", "  BACK" }, Rows(UIElementType.GRAPHICS_MENU));
			// The menu's LOW texture quality shows in the engine as a master texture limit of 2.
			Assert.Equal(new object[] { 0, 2, AnisotropicFiltering.Disable }, new object[] { QualitySettings.vSyncCount, QualitySettings.masterTextureLimit, QualitySettings.anisotropicFiltering });
			var camera = GameManager.m_player_ship.c_camera;
			Assert.Equal(new object[] { false, true, 74f }, new object[] { camera.GetComponent<SSAOPro>().enabled, camera.GetComponent<Smaa.SMAA>().enabled, camera.fieldOfView });

			Go(Esc);
			Go(Down, Down, Enter);
			Frames(60);
			Tap(Enter);
			Assert.Equal(0.6f, Playing("click_value").Single().volume, 4);   // the value click at 10 tenths instead of 9
			Tap(Down, Enter);
			Assert.Equal(new[] { "SOUND", "  SOUND EFFECTS VOLUME: 100%", "> MUSIC VOLUME: 80%", "  BACK" }, Rows(UIElementType.SOUND_MENU));
			// The music volume is the 0.35 base times the 80% setting.
			Assert.Equal(0.35f * 0.8f, Music.volume, 4);
			Assert.True(Music.time < 0.1f);

			Go(Esc);
			// Leaving the sound menu writes nothing; the file appears only once the options menu
			// is left for the main menu.
			Assert.False(File.Exists(Prefs));
			Go(Esc);
			Assert.Equal(GameState.MAIN_MENU, State);
			Assert.Contains("GFX_TEX_LEVEL=int:0", File.ReadAllLines(Prefs));
			Assert.Contains("O_VOLUME_MUSIC=int:8", File.ReadAllLines(Prefs));
		}

		[Fact]
		public void ControlsAreReboundResetAndSavedAndARestartReadsThemBack()
		{
			ToMainMenu(pad: true);
			Go(Down, Down, Enter);
			Go(Enter);
			Mouse(1);   // keyboard setup
			Assert.Equal("MOVE LEFT: A", Texts(UIElementType.CONTROLS_MENU)[1]);
			Mouse(0);
			Assert.Equal(new[] { "KEYBOARD SETUP", "PRESS A KEY FOR", "MOVE LEFT", "ESCAPE CANCELS" }, Rows(UIElementType.CONTROLS_MENU));
			// Escape cancels the capture and leaves the old binding, A, in place.
			Tap(Esc);
			Assert.Equal("> MOVE LEFT: A", Rows(UIElementType.CONTROLS_MENU)[1]);
			Mouse(0);
			Tap(KeyCode.D);   // MOVE RIGHT's key: a key serves one main action
			// Taking D leaves MOVE RIGHT with no key, and its alternate row stays empty.
			Assert.Equal(new[] { "> MOVE LEFT: D", "  MOVE LEFT ALT: ", "  MOVE RIGHT: " }, Rows(UIElementType.CONTROLS_MENU).Skip(1).Take(3));
			Tap(KeyCode.Space);
			Assert.Equal("> MOVE LEFT: ", Rows(UIElementType.CONTROLS_MENU)[1]);
			Mouse(102);   // reset keyboard
			// Resetting the keyboard restores A for MOVE LEFT and Space for FIRE WEAPON.
			Assert.Equal(new[] { KeyCode.A, KeyCode.Space }, new[] { Controls.m_input_kc[(int)CCInput.MOVE_LEFT], Controls.m_input_kc[(int)CCInput.FIRE_WEAPON] });
			Mouse(100);
			// Leaving the page through row 100 writes the controls file.
			Assert.True(File.Exists(Controls.CONFIG_FILENAME));

			Mouse(0);   // controller setup
			Mouse(103);   // reset joystick: the flight stick layout
			// After the title row each input has two rows, main then alternate, so input n's main
			// row is 1 + 2n.
			Assert.Equal("  FIRE WEAPON: J0 BUTTON 0", Rows(UIElementType.CONTROLS_MENU)[1 + 2 * (int)CCInput.FIRE_WEAPON]);
			// Row ids from ALT_CONTROL up select an input's alternate binding.
			Mouse(StateManager.ALT_CONTROL + (int)CCInput.FIRE_FLARE);
			Assert.Equal("FIRE FLARE (ALTERNATE)", Rows(UIElementType.CONTROLS_MENU)[2]);
			PressButton(3);
			Assert.Equal("> FIRE FLARE ALT: J0 BUTTON 3", Rows(UIElementType.CONTROLS_MENU)[2 + 2 * (int)CCInput.FIRE_FLARE]);
			Mouse(StateManager.ALT_CONTROL + (int)CCInput.TURN_LEFT, click: false);
			Tap(KeyCode.Space);
			Assert.Equal("  TURN LEFT: ", Rows(UIElementType.CONTROLS_MENU)[1 + 2 * (int)CCInput.TURN_LEFT]);
			Mouse(100);

			Mouse(2);   // mouse setup
			Mouse(2);
			Assert.Equal("> SENSITIVITY X: 21", Rows(UIElementType.CONTROLS_MENU)[3]);
			Mouse(100);
			// Inverting swaps the TURN UP and TURN DOWN keys and confirms this in a popup.
			Mouse(5);   // invert all turning
			Assert.Equal(new[] { KeyCode.DownArrow, KeyCode.UpArrow }, new[] { Controls.m_input_kc[(int)CCInput.TURN_UP], Controls.m_input_kc[(int)CCInput.TURN_DOWN] });
			Assert.Equal("INVERTED Y-AXIS ON ALL TURNING CONTROLS", Rows(UIElementType.SIMPLE_POPUP)[0]);
			Mouse(100);   // the page's BACK saves too

			// The arrays are cloned so the restart cannot change the values kept for comparison.
			var saved = new object[] { Controls.m_input_kc.Clone(), Controls.m_input_kc_alt.Clone(), Controls.m_input_joy.Clone(), Controls.m_input_joy_alt.Clone() };
			Start(keepPreferences: true, pad: true);
			Frames(1);
			Assert.Equal(saved, new object[] { Controls.m_input_kc, Controls.m_input_kc_alt, Controls.m_input_joy, Controls.m_input_joy_alt });
		}

		[Fact]
		public void EveryOptionSetInTheMenusIsBackAfterARestart()
		{
			ToMainMenu();
			Go(Down, Down, Enter);
			Go(Down, Enter);
			// Enter toggles a row and Down moves on, so each of the eight graphics settings is
			// flipped once.
			for (int i = 0; i < 8; i++) Tap(Enter, Down);   // each graphics setting
			Go(Esc);
			Go(Down, Down, Enter);
			Tap(Enter, Down, Enter);   // both volumes
			Go(Esc);
			Go(Enter);
			Tap(Down, Down, Down);
			// For i from 3 to 9, every row except i == 5 is toggled, which leaves the invert row
			// alone.
			for (int i = 3; i < 10; i++) Tap(i == 5 ? new[] { Down } : new[] { Enter, Down });   // controls page options but invert
			// Eight Ups go back up the controls page, and Enter opens its mouse setup.
			Tap(Up, Up, Up, Up, Up, Up, Up, Up, Enter);
			for (int i = 0; i < 6; i++) Tap(Enter, Down);   // each mouse setting
			Go(Esc, Esc);
			Go(Esc);
			Assert.Equal(GameState.MAIN_MENU, State);

			// These 22 static StateManager fields cover every option changed above.
			var names = new[] { "opt_auto_leveling", "opt_aim_assist", "opt_use_mouse", "opt_invert_mouse", "opt_use_vibration", "opt_mouse_sens_x", "opt_mouse_sens_y", "opt_mouse_smooth",
				"opt_mouse_limit", "opt_mouse_roll", "opt_deadzone", "opt_joy_sensitivity", "opt_fov", "opt_volume_sfx", "opt_volume_music",
				"gfx_ssao", "gfx_smaa", "gfx_post", "gfx_tex_level", "gfx_ani_filter", "gfx_vsync", "gfx_light_shafts" };
			var fields = names.Select(n => typeof(StateManager).GetField(n)).ToArray();
			var set = fields.Select(f => f.GetValue(null)).ToArray();
			Start(keepPreferences: true);
			// Before any frame has run after Start the fields still hold defaults. Each must
			// differ from the set value, which proves the menus changed all of them.
			var defaults = fields.Select(f => f.GetValue(null)).ToArray();
			Assert.All(names, (n, i) => Assert.NotEqual(defaults[i], set[i]));
			Frames(1);
			// One frame later the saved preferences have been read and every value matches again.
			Assert.Equal(set, fields.Select(f => f.GetValue(null)));
			Assert.Equal(new object[] { 2, 0 }, new object[] { QualitySettings.masterTextureLimit, QualitySettings.vSyncCount });
		}

		[Fact]
		public void PauseOffersResumeOptionsAndQuitWhichClearsSoundsShakesAndShots()
		{
			ToGameplay(pad: true);
			Tap(Esc);
			Assert.Equal(new[] { "PAUSED", "DIFFICULTY: NORMAL", "> RESUME", "  OPTIONS", "  QUIT TO MAIN MENU" }, Rows(UIElementType.PAUSE_MENU));
			// Pausing stops time and hides the HUD, whose rows are then null.
			Assert.Equal(new object[] { 0f, null }, new object[] { Time.timeScale, Rows(UIElementType.HUD) });
			Go(Esc);   // back resumes
			// Back from the pause menu resumes play, and the HUD returns.
			Assert.Equal(new object[] { false, 1f, "HITPOINTS" }, new object[] { StateManager.m_paused, Time.timeScale, Rows(UIElementType.HUD)[0].Split(':')[0] });

			// Esc, Down, Enter pauses and opens OPTIONS; Esc from there returns to the pause menu
			// with RESUME selected.
			Tap(Esc, Down, Enter);
			Frames(35);
			Assert.Equal("OPTIONS", Rows(UIElementType.OPTIONS_MENU)[0]);
			Go(Esc);
			Assert.Equal("> RESUME", Selected(UIElementType.PAUSE_MENU));
			Go(Enter);

			// Three frames of the right trigger leave a firing sound, a shake and live shots
			// running when the game pauses.
			Pad.SetAxis(5, 1f);   // right trigger fires
			Frames(3);
			Tap(Esc);
			Pad.SetAxis(5, 0f);
			Assert.Contains(Playing(), a => a.clip.name == "xpl_player_fire_sml");
			Assert.Contains(GameManager.m_shake_manager.m_active_shakes, s => !s.m_done_playing);
			Assert.Contains(GameManager.m_proj_manager[(int)ProjType.IMPULSE].m_proj, p => p.m_alive);
			// Down, Down, Enter quits. Only menu clicks keep playing, every shake is done, and no
			// pool has a live projectile.
			Tap(Down, Down, Enter);
			Assert.Equal(new[] { "click_nav" }, Playing().Select(a => a.clip.name).Distinct());
			Assert.All(GameManager.m_shake_manager.m_active_shakes, s => Assert.True(s.m_done_playing));
			Assert.All(GameManager.m_proj_manager, m => Assert.DoesNotContain(m.m_proj, p => p.m_alive));
			Frames(35);
			Assert.Equal(GameState.MAIN_MENU, State);
		}

		[Fact]
		public void PopupsTheDebugOverlayScreenshotsAndMusicFollowTheGame()
		{
			ToMainMenu();
			Go(Down, Down, Enter);
			Go(Down, Enter);
			// Six Downs from VSYNC reach LIGHT SHAFTS.
			Tap(Down, Down, Down, Down, Down, Down, Enter);   // light shafts
			Assert.Equal(new[] { "LIGHT SHAFT SETTINGS TAKE EFFECT ON NEXT LEVEL START" }, Rows(UIElementType.SIMPLE_POPUP));
			// The popup is gone after 300 frames (5 s) and the menu music is unchanged.
			Frames(300);
			Assert.Null(Rows(UIElementType.SIMPLE_POPUP));
			Assert.Equal("music_menu", Music.clip.name);

			// Back to the main menu, then level select, practice, normal.
			Go(Esc);
			Go(Esc);
			Go(Enter);
			Go(Down, Enter);
			Go(Enter);
			Frames(2);
			Assert.True(Music.isPlaying && Music.clip.name == "music_gameplay");
			// The message lasts 0.5 s. It is drawn at once and gone after 30 frames, while F12
			// logs a screenshot under Other/Screenshots.
			GameManager.DebugOut("SHOWN FOR HALF A SECOND", 0.5f);
			Tap(KeyCode.F12);
			Assert.Contains("SHOWN FOR HALF A SECOND", EngineHost.GuiLabels);
			Assert.Contains(Log, l => l.StartsWith("CaptureScreenshot: Other/Screenshots/ss_"));
			Frames(30);
			Assert.DoesNotContain("SHOWN FOR HALF A SECOND", EngineHost.GuiLabels);

			float cutoff = Music.GetComponent<AudioLowPassFilter>().cutoffFrequency;
			Tap(Esc);
			Frames(30);
			// Pausing lowers the music's low-pass cutoff from above 20000 to below 8000 and halves
			// the 0.28 gameplay volume.
			Assert.True(cutoff > 20000f && Music.GetComponent<AudioLowPassFilter>().cutoffFrequency < 8000f);
			Assert.Equal(0.28f * 0.5f, Music.volume, 3);
			Go(Esc);
			Frames(30);
			// Resuming restores the cutoff exactly and the full volume.
			Assert.Equal(cutoff, Music.GetComponent<AudioLowPassFilter>().cutoffFrequency);
			Assert.Equal(0.28f, Music.volume, 3);
		}

		[Fact]
		public void QuittingSavesThePreferencesAndStopsTheRumble()
		{
			ToGameplay(pad: true);
			// Holding button 10 for ten frames sets the left rumble motor.
			Pad.SetButton(10, true);   // boost
			Frames(10);
			Assert.True(Pad.vibrationLeftMotor > 0f);
			Assert.False(File.Exists(Prefs));
			// Quitting stops both motors and writes the preferences file with 27 lines.
			EngineHost.ApplicationQuit();
			Assert.Equal(new[] { 0f, 0f }, new[] { Pad.vibrationLeftMotor, Pad.vibrationRightMotor });
			Assert.Equal(27, File.ReadAllLines(Prefs).Length);
		}

		[Fact]
		public void TheControlsFileIsReadIntoTheInputsItNamesAndABadFileKeepsTheDefaults()
		{
			Start();
			Frames(1);
			Controls.WriteControlData();
			var lines = File.ReadAllLines(Controls.CONFIG_FILENAME);
			// Each entry: the input's name, pad binding and alternate (4 lines each), key and alternate.
			var entries = Enumerable.Range(0, (int)CCInput.NUM).Select(i => lines.Skip(1 + 11 * i).Take(11).ToArray()).Reverse().ToArray();
			var moveLeft = entries.Last();
			// Fields 2 and 3 become 6 and -1, which read back as J0 BUTTON 6. Field 9 becomes the
			// key K.
			moveLeft[2] = "6";
			moveLeft[3] = "-1";
			moveLeft[9] = ((int)KeyCode.K).ToString();
			// The file is written before Start and read during the first frame.
			System.Action<string[]> restart = file => { File.WriteAllLines(Controls.CONFIG_FILENAME, file); Start(keepPreferences: true); Frames(1); };

			// Entries are matched by name, so the reversed order still binds each input.
			restart(new[] { lines[0] }.Concat(entries.SelectMany(e => e)).ToArray());   // last input first
			Assert.Equal(new[] { "J0 BUTTON 6", "J0 BUTTON 7" }, new[] { Controls.m_input_joy[(int)CCInput.MOVE_LEFT].GetName(), Controls.m_input_joy[(int)CCInput.PAUSE].GetName() });
			Assert.Equal(new[] { KeyCode.K, KeyCode.Escape }, new[] { Controls.m_input_kc[(int)CCInput.MOVE_LEFT], Controls.m_input_kc[(int)CCInput.PAUSE] });

			// A wrong header rejects the whole file, and MOVE LEFT keeps its default A.
			restart(new[] { "OTHER" }.Concat(moveLeft).ToArray());
			Assert.Equal(KeyCode.A, Controls.m_input_kc[(int)CCInput.MOVE_LEFT]);
			Assert.Contains("Config save file has an incorrect key", Log);

			// An unknown name after a good entry logs an error, but the entry read before it, K,
			// stays.
			restart(new[] { lines[0] }.Concat(moveLeft).Concat(new[] { "NOT_AN_INPUT" }).ToArray());
			Assert.Equal(KeyCode.K, Controls.m_input_kc[(int)CCInput.MOVE_LEFT]);
			Assert.Contains("Config save file had an error while reading", Log);
		}

		[Fact]
		public void ABindingTakesItsKeyOrPadInputFromOtherMainActionsButNotFromTheMenus()
		{
			Controls.ResetKBMouse();
			Controls.ResetJoystick();
			// Giving FIRE FLARE's alternate the Up arrow takes it from TURN UP, a main action,
			// while MENU UP keeps it.
			Controls.SetInputKB((int)CCInput.FIRE_FLARE, true, KeyCode.UpArrow);
			Assert.Equal(new[] { KeyCode.Mouse4, KeyCode.UpArrow, KeyCode.None, KeyCode.UpArrow },
				new[] { Controls.m_input_kc[(int)CCInput.FIRE_FLARE], Controls.m_input_kc_alt[(int)CCInput.FIRE_FLARE], Controls.m_input_kc[(int)CCInput.TURN_UP], Controls.m_input_kc[(int)CCInput.MENU_UP] });
			var axis = new RWInput();
			// Axis 2 positive goes to FIRE FLARE and clears TURN RIGHT. TURN LEFT keeps the
			// opposite direction, 2-, and MENU SELECT keeps button 0 when USE BOOST takes it.
			axis.SetAxis(0, 2, true);
			Controls.SetInputJoystick((int)CCInput.FIRE_FLARE, false, axis);
			var button = new RWInput();
			button.SetButton(0, 0);
			Controls.SetInputJoystick((int)CCInput.USE_BOOST, false, button);
			Assert.Equal(new[] { "J0 AXIS 2+", "", "J0 AXIS 2-", "J0 BUTTON 0", "J0 BUTTON 0" }, new[] { CCInput.FIRE_FLARE, CCInput.TURN_RIGHT, CCInput.TURN_LEFT, CCInput.USE_BOOST, CCInput.MENU_SELECT }
				.Select(c => Controls.m_input_joy[(int)c].GetName()));
		}

		[Fact]
		public void CameraShakeDataSkipsUnknownShakeTypesAndAFileWithoutItsMarker()
		{
			Start();
			// Registered after Start and before the first frame, so the load reads this text: the
			// NUM entry is rejected by name and FIRE_FLAK still loads.
			EngineHost.RegisterResource("Data/camera_shake_data", new TextAsset("OVERLOAD_DATA\n2\nNUM\nm_noise;5\nEND_ENTRY\nFIRE_FLAK\nm_noise;2\nm_wave_props.yaw;0.7\nEND_ENTRY\n"));
			Frames(1);
			var flak = GameManager.m_shake_manager.m_preset[(int)CameraShakeType.FIRE_FLAK];
			Assert.Equal(new[] { 2f, 0.7f }, new[] { flak.m_noise, flak.m_wave_props.yaw });
			Assert.Contains("FOUND AN INVALID CAMERA SHAKE ENTRY: NUM", Log);

			Start();
			// Without the OVERLOAD_DATA marker nothing is read, and FIRE_FLAK's noise stays 0.
			EngineHost.RegisterResource("Data/camera_shake_data", new TextAsset("SHAKES\n1\nFIRE_FLAK\nm_noise;2\nEND_ENTRY\n"));
			Frames(1);
			Assert.Equal(0f, GameManager.m_shake_manager.m_preset[(int)CameraShakeType.FIRE_FLAK].m_noise);
			Assert.Contains("DOESN'T APPEAR TO BE AN OVERLOAD DATA FILE: Data/camera_shake_data", Log);
		}
	}
}
