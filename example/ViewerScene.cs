// The level viewer's scene, as the engine's scene file would hold it.
using UnityEngine;
using UnityEngine.UI;

public static class ViewerScene
{
	/// <summary>
	/// Builds the scene in code: a tagged main camera, a canvas holding the list, text and button
	/// children, and a DonetwoMain whose fields point at them. The caller gets that component back.
	/// </summary>
	public static DonetwoMain Build()
	{
		var camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();

		var canvas = new GameObject("Canvas").AddComponent<Canvas>();
		var versions = UiChild<ListBox>(canvas, "VersionList");
		// The version list is filled here; the level list gets no options here.
		versions.SetOptions(new[] { "Descent 1", "Descent 2" });

		var main = new GameObject("DonetwoMain").AddComponent<DonetwoMain>();
		main.versionListBox = versions;
		main.levelListBox = UiChild<ListBox>(canvas, "LevelList");
		// The field holds the GameObject rather than the Text, so its label is set through
		// GetComponent.
		main.notFoundText = UiChild<Text>(canvas, "NotFoundText").gameObject;
		main.notFoundText.GetComponent<Text>().text = "Database not found";
		main.currLevelText = UiChild<Text>(canvas, "CurrLevelText");
		// Shown while the level loads, when the list canvas is hidden.
		main.pleaseWaitText = new GameObject("PleaseWaitText").AddComponent<Text>();
		main.pleaseWaitText.text = "Please wait...";
		main.loadLevelButton = UiChild<Button>(canvas, "LoadLevelButton");
		main.loadLevelButton.onClick.AddListener(main.OnLevelLoadClicked);
		main.uiCanvas = canvas;
		main.shaderSingleTMap = Shader.Find("Donetwo/SingleTmap");
		main.shaderDoubleTMap = Shader.Find("Donetwo/DoubleTmap");
		main.shaderVertColorNoTMap = Shader.Find("Donetwo/VertColorNoTmap");
		return main;
	}

	/// <summary>
	/// SetParent with false keeps the new object's local transform, placing it relative to the
	/// canvas.
	/// </summary>
	static T UiChild<T>(Canvas canvas, string name) where T : Component
	{
		var go = new GameObject(name);
		go.transform.SetParent(canvas.transform, false);
		return go.AddComponent<T>();
	}
}
