using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
public class Scratch : GameTest
{
	readonly ITestOutputHelper o;
	public Scratch(ITestOutputHelper o) { this.o = o; }
	[Fact]
	public void S()
	{
		Main main = BootToMenu();
		o.WriteLine("tap " + Program.Tap("BTN_Play") + " state " + main.state);
		for (int i = 0; i < 10; i++) { Host.Run(0.5f); o.WriteLine(main.state + " ready " + main.ballReady + " rg " + main.isReadyGo + " popup " + PopupManager.Instance.GetCurrentPopup() + " lives " + LivesManager.Instance.Lives); }
		foreach (string e in Debug.errors) o.WriteLine(e);
	}
}
