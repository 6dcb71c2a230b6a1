// Base of the tests: every test starts a fresh "process" on the engine stand-in (Host.Reset) with
// its own data folder, and no outside host is reachable unless a test starts the server stand-in.
using System;
using System.IO;
using System.Net;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Host.Reset();
		Directory.CreateDirectory(dataPath);
		Application.persistentDataPath = dataPath;
		PointOutsideHostsAt("http://127.0.0.1:9");
	}

	/// <summary>The settings that send the game's outside hosts (its server, the Facebook graph,
	/// the connectivity check) to this machine; port 9 has nothing listening, so the game is offline.</summary>
	protected static void PointOutsideHostsAt(string server)
	{
		WWW.hostOverride = server;
		WebRequest.DefaultWebProxy = new WebProxy(server);
	}

	/// <summary>Loads the boot scene the way the example does and runs until Main has started.</summary>
	protected Main Boot()
	{
		Program.Start(dataPath);
		Assert.True(Host.RunUntil(() => Main.Instance != null && Main.Instance.state != AppState.Banner, 5f));
		Host.Frame(1f / 30f);
		return Main.Instance;
	}

	/// <summary>Quits the app and starts it again with the same data folder.</summary>
	protected Main Restart()
	{
		Host.Pause(true);
		Host.Reset();
		return Boot();
	}

	public virtual void Dispose()
	{
		Host.Reset();
		Directory.Delete(dataPath, true);
	}
}
