/*
 * Runs the viewer scene headlessly through EngineHost, against the database that ViewerData builds
 * once for the whole class. Start resets the host, points the persistent data path at a folder and
 * runs one frame. LoadLevel then drives the version list, the level list and the load button the
 * way a user would. Later frames step the animations, and SetKeys stands in for keyboard input.
 * Parallel test runs are turned off because EngineHost is static and every test resets it. The
 * last test calls the Database queries directly, on a raw-file database it builds itself and on
 * the shared one.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using donetwo;
using SQLite4Unity3d;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public class ViewerTests
	{
		/// <summary>
		/// The process id keeps concurrent test processes from sharing a folder.
		/// </summary>
		static readonly string s_folder = Path.Combine(Path.GetTempPath(), "viewer-tests-" + Environment.ProcessId);
		/// <summary>
		/// Runs when the class is first used, so every test reads the same freshly built database.
		/// </summary>
		static readonly string s_dbPath = ViewerData.Build(s_folder);
		DonetwoMain m_main;

		DonetwoMain Start(string folder)
		{
			// Clears the host state that an earlier test or an earlier Start call in the same test
			// left behind.
			EngineHost.Reset();
			EngineHost.PersistentDataPath = folder;
			m_main = ViewerScene.Build();
			// One frame runs scene start-up, including the database lookup that fills the version
			// list.
			EngineHost.RunFrame();
			return m_main;
		}

		/// <summary>
		/// Row 0 is "alpha.RDL", because the list is sorted.
		/// </summary>
		void LoadLevel(int levelRow = 0)
		{
			Start(s_folder);
			m_main.versionListBox.SetSelectedIndex(0);
			m_main.levelListBox.SetSelectedIndex(levelRow);
			m_main.loadLevelButton.onClick.Invoke();
			// The click alone is not enough; the level is built during this frame.
			EngineHost.RunFrame();
		}

		static GameObject Find(string name)
		{
			// First throws when the name is missing, so a failed lookup fails the test.
			return EngineHost.AllGameObjects.First(go => go.name == name);
		}

		static Material Mat(string name)
		{
			return Find("Mine").GetComponent<MeshRenderer>().sharedMaterials.First(m => m.name == name);
		}

		[Fact]
		public void MissingDatabaseShowsNotFoundAndKeepsListsEmpty()
		{
			// This folder holds no descent.db, so the viewer has nothing to list.
			var main = Start(Path.Combine(s_folder, "empty"));
			Assert.True(main.notFoundText.activeSelf);
			main.versionListBox.SetSelectedIndex(0);
			Assert.Empty(main.levelListBox.options);
			Assert.False(main.loadLevelButton.enabled);

			// A second Start in the same test must fully replace the first scene.
			main = Start(s_folder);
			Assert.False(main.notFoundText.activeSelf);
			Assert.False(main.pleaseWaitText.gameObject.activeSelf);
		}

		[Fact]
		public void PickingAVersionListsItsLevelsSortedCaseInsensitively()
		{
			var main = Start(s_folder);
			main.versionListBox.SetSelectedIndex(0);
			// The rows were inserted as beta, Gamma, alpha. Choosing a version also selects the
			// first level and shows its name.
			Assert.Equal(new[] { "alpha.RDL", "beta.rdl", "Gamma.rdl" }, main.levelListBox.options);
			Assert.Equal("First Level", main.currLevelText.text);
			main.versionListBox.SetSelectedIndex(1);
			Assert.Equal(new[] { "d2level.rl2" }, main.levelListBox.options);
			// An index of -1 clears the selection and empties the level list.
			main.versionListBox.SetSelectedIndex(-1);
			Assert.Empty(main.levelListBox.options);
		}

		[Fact]
		public void PickingALevelShowsItsNameAndEnablesLoading()
		{
			var main = Start(s_folder);
			main.versionListBox.SetSelectedIndex(0);
			main.levelListBox.SetSelectedIndex(1);
			Assert.Equal("Second Level", main.currLevelText.text);
			Assert.True(main.loadLevelButton.enabled);
			// Index 3 lies past the three entries, so nothing is selected.
			main.levelListBox.SetSelectedIndex(3);
			Assert.Equal("", main.currLevelText.text);
			Assert.False(main.loadLevelButton.enabled);
		}

		[Fact]
		public void LoadingALevelBuildsMineWallsAndPlacedObjects()
		{
			LoadLevel();
			Assert.False(m_main.uiCanvas.gameObject.activeSelf);
			Assert.True(m_main.pleaseWaitText.gameObject.activeInHierarchy);

			// Ten solid faces: four shared vertices each, and one submesh per texture pair.
			var mine = Find("Mine").GetComponent<MeshFilter>().sharedMesh;
			// There are ten faces with four unshared vertices each, so 10 × 4 = 40.
			Assert.Equal(40, mine.vertexCount);
			Assert.Equal(4, mine.subMeshCount);
			// The data spans 20 × 20 × 40, and the mesh is a fifth of that.
			Assert.Equal(new Vector3(4, 4, 8), mine.vertices.Aggregate(Vector3.Max));
			Assert.Equal(new[] { "SingleTmap[0]", "SingleTmap[1]", "DoubleTmap[0,32770]", "SingleTmap[4]" },
				Find("Mine").GetComponent<MeshRenderer>().sharedMaterials.Select(m => m.name));

			var walls = Find("Walls").transform;
			// Both walls get an object, but only the door wall, which has a clip, is drawn.
			Assert.Equal(2, walls.childCount);
			Assert.NotNull(walls.GetChild(0).GetComponent<MeshRenderer>());
			Assert.Null(walls.GetChild(1).GetComponent<MeshRenderer>());

			var robot = Find("Obj[0]");
			var skin = robot.GetComponent<SkinnedMeshRenderer>();
			Assert.Equal(2, skin.bones.Length);
			Assert.Equal(2, skin.sharedMesh.subMeshCount);
			Assert.Equal(new[] { "SingleTmap[0]", "VertexColorOnly" }, skin.sharedMaterials.Select(m => m.name));
			// The robot was placed at (10,10,10), which scales down to (2,2,2).
			Assert.Equal(new Vector3(2, 2, 2), robot.transform.position);
			Assert.NotNull(Find("Obj[1]").GetComponent<DonetwoVClipBlobRender>());
		}

		[Fact]
		public void TexturesAreDecodedByTheirFlags()
		{
			LoadLevel();
			var rock = (Texture2D)Mat("SingleTmap[0]").mainTexture;
			Assert.Equal("rock", rock.name);
			Assert.Equal(new Color(10 / 255f, 20 / 255f, 30 / 255f, 1), rock.GetPixels()[0]);

			var grate = (Texture2D)Mat("SingleTmap[1]").mainTexture;
			Assert.Equal(new[] { 0f, 1f, 1f, 1f }, grate.GetPixels().Select(c => c.a));
			Assert.Equal(1 / 255f, grate.GetPixels()[0].r, 4);

			var doubleMat = Mat("DoubleTmap[0,32770]");
			// The overlay's value of 0x8002 in the level data shows up here as a rotation of π.
			Assert.Equal(Mathf.PI, doubleMat.GetFloat("_Angle"), 4);
			Assert.Equal("sign", doubleMat.GetTexture("_Tmap2Tex").name);
			var mask = (Texture2D)doubleMat.GetTexture("_Tmap2SuperTransMask");
			Assert.Equal("sign (ST)", mask.name);
			Assert.Equal(new[] { 0f, 1f, 1f, 1f }, mask.GetPixels().Select(c => c.a));
			Assert.Equal(1f, ((Texture2D)doubleMat.GetTexture("_Tmap2Tex")).GetPixels()[1].a);

			// Slot 4 points at resource 0, which has no row, so a fallback texture is used.
			var noise = Mat("SingleTmap[4]").mainTexture;
			Assert.Equal("bogus", noise.name);
			Assert.Equal(64, noise.width);
		}

		[Fact]
		public void FramesStepClipsPoseRobotsAndTurnSprites()
		{
			LoadLevel();
			var wallMaterial = Find("Walls").transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial;
			Assert.Equal("door", wallMaterial.GetTexture("_Tmap2Tex").name);
			var sprite = Find("Obj[1]");
			var spriteMaterial = sprite.GetComponent<MeshRenderer>().sharedMaterial;
			Assert.Equal("grate", spriteMaterial.mainTexture.name);

			// This runs 12 frames of 0.05 s, 0.6 s in total, which is longer than the effect
			// clip's 0.5 s TimeLeft.
			for (int i = 0; i < 12; i++) EngineHost.RunFrame(0.05f);

			Assert.Equal("grate", wallMaterial.GetTexture("_Tmap2Tex").name);
			// The effect clip pushed its next frame into mine texture slot 0.
			Assert.Equal("grate", Mat("SingleTmap[0]").mainTexture.name);
			Assert.Equal("sign", spriteMaterial.mainTexture.name);
			var toCamera = (Camera.main.transform.position - sprite.transform.position).normalized;
			Assert.True(Vector3.Dot(sprite.transform.forward, toCamera) > 0.999f);
			// The sprite's size of 3 scales down by five to 0.6.
			Assert.Equal(new Vector3(0.6f, 0.6f, 1), sprite.transform.localScale);
			// The robot is still in anim state 0, whose joint pitch is 0.
			Assert.Equal(Quaternion.identity, Find("Bone1").transform.localRotation);
		}

		[Fact]
		public void KeyPAdvancesTheAnimStateOnRelease()
		{
			LoadLevel();
			var bone = Find("Bone1").transform;
			var rest = bone.localRotation;
			// Holding P must not change the pose; only the release counts.
			EngineHost.SetKeys(KeyCode.P);
			EngineHost.RunFrame();
			Assert.Equal(rest, bone.localRotation);
			EngineHost.SetKeys();
			EngineHost.RunFrame();
			// The pose of the new state is taken on the next frame.
			EngineHost.RunFrame();
			// AS_ALERT: joint pitch 4096 of 32767, an eighth of a half turn.
			Assert.Equal(22.5f, Quaternion.Angle(rest, bone.localRotation), 1);
			// Four more press-and-release pairs step the state through 2, 3 and 4 and back to
			// state 0, the rest pose.
			for (int i = 0; i < 4; i++) { EngineHost.SetKeys(KeyCode.P); EngineHost.RunFrame(); EngineHost.SetKeys(); EngineHost.RunFrame(); }
			EngineHost.RunFrame();
			Assert.Equal(rest, bone.localRotation);
		}

		[Fact]
		public void QuitShutsTheLoaderDown()
		{
			LoadLevel();
			// The loader is private, so reflection reads it to inspect it after quitting.
			var loader = (LevelLoader)typeof(DonetwoMain).GetField("m_levelLoader", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_main);
			EngineHost.ApplicationQuit();
			// Quitting releases the billboard mesh.
			Assert.Null(loader.m_billboardMesh);
			// No stream is left for slot 0, so a new resource index is only recorded.
			loader.UpdateMineTextureIndexToNewTextureResourceIndex(0, 3);
			Assert.Equal(3, loader.m_tableData.TexturesIndices[0]);
			// The material keeps its old texture, since only the index changed.
			Assert.Equal("rock", Mat("SingleTmap[0]").mainTexture.name);
		}

		[Fact]
		public void DatabaseQueriesAndRawFiles()
		{
			string folder = Path.Combine(s_folder, "raw");
			Directory.CreateDirectory(Path.Combine(folder, "sub"));
			// There is a .HOG at the top level, a .msn in a subfolder and a .txt that the import
			// should skip.
			File.WriteAllBytes(Path.Combine(folder, "a.HOG"), Enumerable.Repeat((byte)7, 300).ToArray());
			File.WriteAllText(Path.Combine(folder, "sub", "b.msn"), "mission");
			File.WriteAllText(Path.Combine(folder, "c.txt"), "skipped");
			string path = Path.Combine(s_folder, "raw.db");
			File.Delete(path);
			using (var db = new Database(path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create))
			{
				db.AddRawFiles(folder, 2);
				var rows = db.Table<RawFileInfo>().OrderBy(r => r.Filename).ToList();
				// The subfolder file is imported, and the .txt file is not.
				Assert.Equal(new[] { "a.HOG", "b.msn" }, rows.Select(r => r.Filename));
				Assert.Equal(300, rows[0].Filesize);
				Assert.Equal(300, CLZF2.Decompress(rows[0].CompressedData).Length);
				// The extension match ignores case: ".hog" finds "a.HOG".
				Assert.Equal("a.HOG", db.QueryRawFilesByExtension(".hog").Single().Filename);
			}
			using (var db = new Database(s_dbPath, SQLiteOpenFlags.ReadOnly))
			{
				// Level files come back with the three version 1 rows first.
				Assert.Equal(new[] { 1, 1, 1, 2 }, db.QueryForLevelFiles().Select(l => l.DescentVersion));
				Assert.Equal("GROUPA.256", db.QueryHamFilesByExtension(".256").Single().Filename);
				// The hog name also matches regardless of case, since the stored name is
				// "descent.hog".
				Assert.Single(db.QueryForHogFileItem("DESCENT.HOG", "groupa.256"));
				Assert.Empty(db.QueryForHogFileItem("none.hog", "groupa.256"));
				Assert.Equal("sign", db.GetTextureResourceInfo(3, 1).Name);
				Assert.Null(db.GetTextureResourceInfo(3, 2));
				// Blob ids run from 1001 to 1005, so id 5 finds nothing.
				Assert.Null(db.GetResourceBlob(5));
			}
		}
	}
}
