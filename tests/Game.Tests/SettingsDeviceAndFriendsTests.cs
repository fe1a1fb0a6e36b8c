using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The settings dialog from the HUD, a second device linked through game services and Facebook friends on one
/// server, played through the host as a player plays them.
/// </summary>
public class SettingsDeviceAndFriendsTests : IDisposable
{
	readonly string _a = Folder(), _b = Folder();

	static string Folder() => Path.Combine(Path.GetTempPath(), "t-device-" + Guid.NewGuid().ToString("N"));

	public void Dispose()
	{
		foreach (string folder in new[] { _a, _b })
			if (Directory.Exists(folder)) Directory.Delete(folder, true);
	}

	// the host on data folder b, with a's folder as the backend's
	static string PlayOnServerOf(string a, string b, params string[] commands) =>
		ScreensAndPlotPointTests.PlayHostOn(b + " --server " + a, commands);

	static string Last(string played) => played.Substring(played.LastIndexOf("> screen", StringComparison.Ordinal));

	[Fact]
	public void TheHudSettingsButtonOpensTheSettingsDialog()
	{
		string played = ScreensAndPlotPointTests.PlayHostOn(_a, "tap SettingsButton", "wait 1", "screen");
		Assert.Contains("[over] SettingsDialog", Last(played));
	}

	// Device B signs in with A's game-services account, keeps A's save and restarts into it, and is awarded the season's
	// achievement; its next start, still signed in, neither links nor resets nor reports the achievement again.
	[Fact]
	public void ASecondDeviceLoadsTheLinkedSaveOnceAndKeepsIt()
	{
		ScreensAndPlotPointTests.PlayHostOn(_a, "tap SettingsButton", "wait 1", "tap AndroidGameServicesButton", "wait 2");
		string linked = PlayOnServerOf(_a, _b, "wait 10", "tap SettingsButton", "wait 1", "tap AndroidGameServicesButton", "wait 2",
			"tap RemoteButton", "wait 2", "tap LinkDeviceSuccessDialog/OkButton", "wait 12");
		Assert.Contains("\"loadedFrom\":\"GAME_SERVICE\",\"dataSource\":\"REMOTE\"", linked);
		Assert.Contains("[device] achievement season1: 100%", linked);
		string next = PlayOnServerOf(_a, _b, "wait 12", "screen");
		Assert.DoesNotContain("LinkDeviceSuccessDialog", next);
		Assert.DoesNotContain("[device] achievement", next);
		Assert.Contains("\"user\":{\"uid\":1,", next);
	}

	// Two devices logged in to Facebook on one server: the second finds the first among its friends; the first, started
	// again, is still logged in.
	[Fact]
	public void DevicesLoggedInToFacebookOnOneServerAreFriends()
	{
		string[] logIn = { "tap FacebookConnectButton", "wait 1", "tap FacebookPromptDialog/Button", "wait 1", "tap YesButton", "wait 2", "screen" };
		// A's save, with its Facebook id, reaches the server by the game's periodic save (every 10 s), not by the race at its quit.
		ScreensAndPlotPointTests.PlayHostOn(_a, logIn.Concat(new[] { "wait 10" }).ToArray());
		string friends = Last(PlayOnServerOf(_a, _b, logIn));
		Assert.Contains("[over] FacebookFriendsDialog", friends);
		Assert.Contains("(" + Path.GetFileName(_a) + ")", friends);
		Assert.Contains("tap FacebookLogoutButton", Last(ScreensAndPlotPointTests.PlayHostOn(_a, "tap SettingsButton", "wait 1", "screen")));
	}
}
