/*
 * Boots the game and checks how it starts: the bundled defaults the manifest reads, the offline
 * fallback that still loads Main, a returning player's menu, and the atlas meshes built from OBJ
 * texts. Each test sets up objects, advances simulated time through Host, and then asserts on
 * state and on the recorded logs and errors.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
	[Fact]
	public void GameManifestReadsTheBundledDefaults()
	{
		GameManifest manifest = new GameObject("GameManifest").AddComponent<GameManifest>();
		Host.Frame(0.1f);

		Assert.Equal(5, manifest.GeneralData.maxLives);
		Assert.Equal(12f, manifest.GeneralData.initialDropTime);
		Assert.False(manifest.GeneralData.tempUnlockAllPowerups);
		Assert.Equal(2, manifest.GetPowerupData(PowerupType.Bomb).unlockLevel);
		Assert.Equal(2250, manifest.ListOfProductData[1].coins);
		Assert.Equal(5, manifest.ProgressionData.LST_BackgroundColours.Count);
		Assert.DoesNotContain(Debug.errors, e => e.Contains("Key not found"));
	}

	[Fact]
	public void BootFallsBackToTheBundledConfigOfflineAndLoadsMain()
	{
		List<string> levels = new List<string>();
		// Level loads land in this list as names instead of running, so the assert can require
		// exactly one load, of Main.
		Application.levelLoader = levels.Add;
		new GameObject("GameManifest").AddComponent<GameManifest>();

		// Half a simulated second covers the failed config request, the fallback to the bundled
		// config and the load of Main.
		Host.Run(0.5f);

		Assert.Equal(new[] { "Main" }, levels);
		Assert.Contains("NC - Request failed: config with error: No Internet Connection", Debug.logs);
		Assert.Equal("111222333 112233444 223344551 334455112 445511223 000550000", GameManifest.Instance.GetBubblePattern());
		Assert.Contains(SwrveComponent.Instance.SDK.recorded, r => r.StartsWith("Init 0 google"));
		Assert.Equal(1, PlayerPrefs.GetInt("SWRVE_INITIALIZED"));
	}

	[Fact]
	public void AReturningPlayersStartShowsTheMainMenuWithItsTopAndLogsNoError()
	{
		BootToMenu();
		Host.Run(1f);

		Current<Screen_MainMenu>();
		Assert.True(ScreenManager.Instance.DictOfSubScreens[SubScreen.SubScreen_MenuTop].activeSelf);
		Assert.False(ScreenManager.Instance.DictOfSubScreens[SubScreen.SubScreen_GameTop].activeSelf);
		Assert.Equal("5", GameObject.Find("GO_MenuLife").GetComponent<TextMesh>().text);
		Assert.Empty(PopupManager.Instance.Stack);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void TheAtlasMeshesAreImportedFromTheObjTextsOfTheMeshFile()
	{
		Main main = Boot();
		// Two OBJ texts joined by '|': a quad made of two triangles sharing corners, and a
		// triangle with negative (relative) indices.
		TextAsset file = new TextAsset("v 0 0 0\nv 1 0 0\nv 1 0 1\nv 0 0 1\nvt 0 0\nvt 1 0\nvt 1 1\nvt 0 1\n" +
			"f 1/1 2/2 3/3 4/4\n|v 0 0 0\nv 2 0 0\nv 0 0 2\nvt 0.5 0.5\nf -3/1 -2/1 -1/1\n");
		Texture2D texture = new Texture2D(8, 8);
		Material material = new Material();
		Mesh[] meshes = null;

		main.ImportTextureAtlas(file, ref texture, ref material, ref meshes);

		Assert.Same(texture, material.mainTexture);
		Assert.Equal(2, meshes.Length);
		// The four-corner face is split into triangles (0,1,2) and (0,2,3), with the one-based OBJ
		// indices 1 to 4 becoming 0 to 3.
		Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, meshes[0].triangles);
		Assert.Equal(new Vector2(1, 1), meshes[0].uv[2]);
		// Negative indices count back from the last vertex of that text, so -3, -2 and -1 name
		// (0,0,0), (2,0,0) and (0,0,2), and vertex 1 is (2,0,0).
		Assert.Equal(new Vector3(2, 0, 0), meshes[1].vertices[1]);
		Assert.Equal(3, meshes[1].uv.Length);
	}
}
