// The host's part: builds the objects a scene would hold, runs frames and feeds input read from
// standard input, then prints what the screen would show.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static int Main(string[] args)
	{
		string dataPath = args.Length > 0 ? args[0] : Path.Combine("example", "data");
		EngineHost.PersistentDataPath = Path.GetFullPath(dataPath);
		ViewerScene.Build();
		EngineHost.RunFrame();
		Print();
		string line;
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
		{
			var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			Console.WriteLine("> " + line);
			switch (words[0])
			{
				case "select":
					var list = Find(words[1]).GetComponent<ListBox>();
					list.SetSelectedIndex(int.Parse(words[2]));
					EngineHost.RunFrame();
					break;
				case "click":
					var button = Find(words[1]).GetComponent<Button>();
					if (button.enabled && button.gameObject.activeInHierarchy) button.onClick.Invoke();
					EngineHost.RunFrame();
					break;
				case "keys":
					EngineHost.SetKeys(words.Length > 1 ? words[1].Split(',').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k)).ToArray() : new KeyCode[0]);
					EngineHost.RunFrame();
					EngineHost.SetKeys();
					break;
				case "frames":
					for (int i = int.Parse(words[1]); i > 0; i--) EngineHost.RunFrame();
					break;
				default:
					Console.WriteLine("unknown command");
					continue;
			}
			Print();
		}
		EngineHost.ApplicationQuit();
		return 0;
	}

	static GameObject Find(string name)
	{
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
		foreach (var go in EngineHost.AllGameObjects.Where(go => go.transform.parent == null && go.GetComponent<Canvas>() == null && go.GetComponent<DonetwoMain>() == null && go.GetComponent<Camera>() == null && go.GetComponent<Text>() == null))
			PrintObject(go.transform, "");
	}

	static void PrintObject(Transform t, string indent)
	{
		var parts = t.gameObject.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name).ToList();
		var filter = t.GetComponent<MeshFilter>();
		var mesh = filter != null ? filter.sharedMesh : null;
		var skin = t.GetComponent<SkinnedMeshRenderer>();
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
		foreach (Transform child in t) PrintObject(child, indent + "  ");
	}
}
