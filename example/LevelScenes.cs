// Example host: builds the level scenes' content (placed entities, walls, segments) and the item/robot prefabs.
using UnityEngine;

public static class LevelScenes
{
	public static void Build(int sceneIndex) { }
	public static GameObject[] ItemPrefabs() { return new GameObject[0]; }
	public static GameObject[] EnemyPrefabs() { return new GameObject[0]; }
}
