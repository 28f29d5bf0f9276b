// The host's part: builds the objects a scene would hold, runs frames and feeds input read from
// standard input, then prints what the screen would show (the level viewer, or the game with "game").
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Overload;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static int Main(string[] args)
	{
		// When the first argument is "game", the game host runs with the second argument as its
		// data folder; otherwise the first argument is the viewer's data folder.
		if (args.Length > 0 && args[0] == "game") return Game(args.Length > 1 ? args[1] : Path.Combine("example", "data-game"));
		string dataPath = args.Length > 0 ? args[0] : Path.Combine("example", "data");
		EngineHost.PersistentDataPath = Path.GetFullPath(dataPath);
		ViewerScene.Build();
		// One frame runs before the first print, so the screen reflects the freshly built scene.
		EngineHost.RunFrame();
		Print();
		ReadCommands(ViewerCommand, Print);
		return 0;
	}

	// Reads one command a line until the input ends or the program quits, printing the screen after each.
	static void ReadCommands(Func<string[], bool> run, Action print)
	{
		string line;
		// QuitRequested is tested before each read, so a command that quits ends the loop without
		// reading another line; end of input (ReadLine returning null) also ends it.
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
		{
			var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			// Blank or space-only lines are skipped without being echoed.
			if (words.Length == 0) continue;
			Console.WriteLine("> " + line);
			// run returns false only for an unrecognised first word, and then the screen is not
			// printed.
			if (run(words)) print();
			else Console.WriteLine("unknown command");
		}
		// Reached on both quit and end of input.
		EngineHost.ApplicationQuit();
	}

	static KeyCode[] Keys(string[] words)
	{
		// The second word is a comma-separated list of KeyCode names, so "keys A,Space" gives [A,
		// Space]; Enum.Parse throws on an unknown name, and with no second word no keys are held.
		return words.Length > 1 ? words[1].Split(',').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k)).ToArray() : new KeyCode[0];
	}

	static bool ViewerCommand(string[] words)
	{
		switch (words[0])
		{
			case "select":
				Find(words[1]).GetComponent<ListBox>().SetSelectedIndex(int.Parse(words[2]));
				break;
			case "click":
				var button = Find(words[1]).GetComponent<Button>();
				// A disabled or hidden button is silently ignored, but the frame below still runs.
				if (button.enabled && button.gameObject.activeInHierarchy) button.onClick.Invoke();
				break;
			case "keys":
				EngineHost.SetKeys(Keys(words));
				EngineHost.RunFrame();
				// Keys are held for one frame only; the frame after the switch runs with them
				// released.
				EngineHost.SetKeys();
				break;
			case "frames":
				// Runs n - 1 frames because the frame after the switch adds one: "frames 3" runs 2
				// + 1 = 3, and any n of 1 or less runs just one.
				for (int i = int.Parse(words[1]); i > 1; i--) EngineHost.RunFrame();
				break;
			default:
				return false;
		}
		// Every known viewer command ends with a frame, so the printout shows its effect.
		EngineHost.RunFrame();
		return true;
	}

	// The game: scene 0 loaded, then one command a line (keys, frames, mouse, joy) until the game quits.
	static int Game(string dataPath)
	{
		EngineHost.PersistentDataPath = Path.GetFullPath(dataPath);
		// The pad is kept for the "joy" command below.
		var pad = ReInput.controllers.AddJoystick(6, 16, true);
		GameScenes.Register();
		EngineHost.LoadScene(0);
		GameFrame();
		PrintGame();
		ReadCommands(words =>
		{
			switch (words[0])
			{
				case "keys":
					// Held for the given number of frames (default one), then released for two frames (the controls
					// count a release over two updates, so a tap right after one would be lost).
					EngineHost.SetKeys(Keys(words));
					// "keys A 3" holds A for three frames, then releases it for two, five frames
					// in all.
					for (int i = words.Length > 2 ? int.Parse(words[2]) : 1; i > 0 && !EngineHost.QuitRequested; i--) GameFrame();
					EngineHost.SetKeys();
					for (int i = 2; i > 0 && !EngineHost.QuitRequested; i--) GameFrame();
					break;
				case "frames":
					// Unlike the viewer, exactly n frames run here, stopping early if the game
					// quits.
					for (int i = int.Parse(words[1]); i > 0 && !EngineHost.QuitRequested; i--) GameFrame();
					break;
				case "type":
					// Characters typed this frame (Input.inputString), as the cheat codes read them.
					EngineHost.SetInputString(words[1]);
					GameFrame();
					break;
				case "mouse":
					// Unity's mouse axes: the move since the last position, 0.1 per pixel.
					float x = float.Parse(words[1], CultureInfo.InvariantCulture), y = float.Parse(words[2], CultureInfo.InvariantCulture);
					// The axes must be worked out before SetMouse moves the position; moving from
					// x 100 to x 130 gives Mouse X 3.
					EngineHost.SetAxis("Mouse X", (x - Input.mousePosition.x) * 0.1f);
					EngineHost.SetAxis("Mouse Y", (y - Input.mousePosition.y) * 0.1f);
					// The optional third value is the button state, held for one frame only and
					// cleared on the next line.
					EngineHost.SetMouse(x, y, words.Length > 3 ? int.Parse(words[3]) : 0);
					GameFrame();
					EngineHost.SetMouse(x, y, 0);
					EngineHost.SetAxis("Mouse X", 0f);
					EngineHost.SetAxis("Mouse Y", 0f);
					for (int i = 2; i > 0 && !EngineHost.QuitRequested; i--) GameFrame();
					break;
				case "joy":
					// The pad keeps the value until it is set again.
					ReInput.controllers.AdvanceFrame();
					float v = float.Parse(words[3], CultureInfo.InvariantCulture);
					// Any nonzero value presses the button; any word other than "button" sets an
					// axis instead, as in "joy axis 0 -1".
					if (words[1] == "button") pad.SetButton(int.Parse(words[2]), v != 0f);
					else pad.SetAxis(int.Parse(words[2]), v);
					// RunFrame is called directly because AdvanceFrame has already run above.
					EngineHost.RunFrame();
					break;
				default:
					return false;
			}
			return true;
		}, PrintGame);
		return 0;
	}

	static void GameFrame()
	{
		// The controllers are advanced before each engine frame.
		ReInput.controllers.AdvanceFrame();
		EngineHost.RunFrame();
	}

	static void PrintGame()
	{
		Console.WriteLine("state {0}{1}", StateManager.m_game_state, StateManager.m_game_state == GameState.GAMEPLAY && StateManager.m_paused ? " (paused)" : "");
		// Only live UI elements print, in m_sort order, and empty headers and messages are left
		// out.
		var uim = GameManager.m_ui_manager;
		if (uim != null)
			foreach (var e in uim.m_ui_element.Where(e => e.m_alive).OrderBy(e => e.m_sort))
			{
				Console.WriteLine("ui {0}{1}{2}", e.m_type, e.m_header != "" ? " [" + e.m_header + "]" : "", e.m_message != "" ? ": " + e.m_message : "");
				foreach (var row in e.m_rows) Console.WriteLine("  " + row);
			}
		var ship = GameManager.m_player_ship;
		if (StateManager.m_game_state == GameState.GAMEPLAY && ship)
		{
			// Dead takes precedence over dying, and ElementAtOrDefault gives 0 when the missile
			// type has no ammo entry.
			Console.WriteLine("ship at {7} hitpoints {0:0.#} energy {1:0.#} weapon {2} missile {3} x{4} ammo {5}{6}", ship.m_hitpoints, ship.m_energy, PlayerShip.m_weapon_type,
				PlayerShip.m_missile_type, PlayerShip.m_missile_ammo.ElementAtOrDefault((int)PlayerShip.m_missile_type), PlayerShip.m_ammo, ship.m_dead ? " (dead)" : ship.m_dying ? " (dying)" : "", ship.transform.position);
			// The robot's mode is private to the script; the host reads it as the engine's inspector would.
			var mode = typeof(Robot).GetField("AI_mode", BindingFlags.Instance | BindingFlags.NonPublic);
			// The Where drops robots that test false, such as destroyed ones.
			foreach (var robot in GameManager.m_robot_list.Where(r => r))
				Console.WriteLine("robot {0} {1} hitpoints {2:0.#} at {3}", robot.name, mode.GetValue(robot), robot.hp, robot.transform.position);
			foreach (var msg in GameManager.m_msg_strings.Where(m => m != "")) Console.WriteLine("hud " + msg);
		}
		// Debug labels print in every state, not only during gameplay.
		foreach (var label in EngineHost.GuiLabels.Where(l => !string.IsNullOrEmpty(l))) Console.WriteLine("debug " + label);
	}

	static GameObject Find(string name)
	{
		// First throws when no object has the name; with duplicate names the first match is used.
		return EngineHost.AllGameObjects.First(go => go.name == name);
	}

	static void Print()
	{
		foreach (var text in EngineHost.AllGameObjects.SelectMany(go => go.GetComponents<Text>()))
			Console.WriteLine("text {0} [{1}]: {2}", text.name, text.gameObject.activeInHierarchy ? "shown" : "hidden", text.text);
		foreach (var button in EngineHost.AllGameObjects.SelectMany(go => go.GetComponents<Button>()))
			Console.WriteLine("button {0} [{1}{2}]", button.name, button.gameObject.activeInHierarchy ? "shown" : "hidden", button.enabled ? "" : ", disabled");
		foreach (var list in EngineHost.AllGameObjects.SelectMany(go => go.GetComponents<ListBox>()))
			Console.WriteLine("list {0} [{1}]: {2}", list.name, list.GetSelectedIndex(), string.Join(" | ", list.options));
		// Root objects that are canvases, cameras, texts or hold DonetwoMain are skipped here,
		// since the UI lines above already cover text.
		foreach (var go in EngineHost.AllGameObjects.Where(go => go.transform.parent == null && go.GetComponent<Canvas>() == null && go.GetComponent<DonetwoMain>() == null && go.GetComponent<Camera>() == null && go.GetComponent<Text>() == null))
			PrintObject(go.transform, "");
	}

	static void PrintObject(Transform t, string indent)
	{
		var parts = t.gameObject.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name).ToList();
		var filter = t.GetComponent<MeshFilter>();
		var mesh = filter != null ? filter.sharedMesh : null;
		var skin = t.GetComponent<SkinnedMeshRenderer>();
		// A skinned mesh takes the place of the filter's mesh.
		if (skin != null && skin.sharedMesh != null) mesh = skin.sharedMesh;
		if (mesh != null)
			parts.Add(string.Format("mesh {0} vertices, {1} triangles, {2} submeshes", mesh.vertexCount, Enumerable.Range(0, mesh.subMeshCount).Sum(i => mesh.GetTriangles(i).Length) / 3, mesh.subMeshCount));
		var renderer = t.GetComponent<Renderer>();
		if (renderer != null)
			foreach (var mat in renderer.sharedMaterials.Where(m => m != null))
				parts.Add(string.Format("material {0} ({1})", mat.name, string.Join(", ", mat.TexturePropertyNames.Select(p => p + "=" + (mat.GetTexture(p) != null ? mat.GetTexture(p).name : "none")))));
		if (t.name.StartsWith("Bone"))
			parts.Add("rotation " + t.localRotation.eulerAngles);
		Console.WriteLine("{0}{1}: {2}", indent, t.name, string.Join("; ", parts));
		// Each level of children is indented two more spaces.
		foreach (Transform child in t) PrintObject(child, indent + "  ");
	}
}
