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
		Application.levelLoader = levels.Add;
		new GameObject("GameManifest").AddComponent<GameManifest>();

		Host.Run(0.5f);

		Assert.Equal(new[] { "Main" }, levels);
		Assert.Contains("NC - Request failed: config with error: No Internet Connection", Debug.logs);
		Assert.Equal("111222333 112233444 223344551 334455112 445511223 000550000", GameManifest.Instance.GetBubblePattern());
		Assert.Contains(SwrveComponent.Instance.SDK.recorded, r => r.StartsWith("Init 0 google"));
		Assert.Equal(1, PlayerPrefs.GetInt("SWRVE_INITIALIZED"));
	}
}
