using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The operator's event as a player in the second season plays it through the host: leaving it, its leaderboard's
/// rewards tutorial, and the final ranking's reward once it has ended (after the shards tutorial of the start before).
/// </summary>
public class EventLeaveAndRankingTests : IDisposable
{
	readonly string _data = Path.Combine(Path.GetTempPath(), "t-event-" + Guid.NewGuid().ToString("N"));

	// A first start played through the intro and the season's tutorial, its saves moved on to the second season (which the event requires),
	// and the operator's event running.
	public EventLeaveAndRankingTests()
	{
		ScreensAndPlotPointTests.PlayHostOn(_data, "tap NextButton", "wait 1.5", "tap NextButton", "wait 2", "tap AcceptButton",
			"wait 1.5", "tap GoButton", "wait 1", "tap TextPanel", "tap TextPanel", "wait 1", "tap TextPanel", "wait 1",
			"tap Canvas/ScreenManager/MapScreen/MapScroller/MapContainer/BusinessList/MapPanelItemRight(Clone)/BuyButton #2", "wait 1.5",
			"tap ContinueButton", "wait 10", "tap CollectButton", "wait 2");
		foreach (string save in new[] { "localStore_progress.json", "Backend.json" })
		{
			string file = Path.Combine(_data, save);
			File.WriteAllText(file, File.ReadAllText(file).Replace("\"season\":0", "\"season\":1").Replace("season\\\":0", "season\\\":1"));
		}
		Operator("\"startDate\":-60,\"expireDate\":4320");
	}

	public void Dispose() => Directory.Delete(_data, true);

	void Operator(string dates) =>
		File.WriteAllText(Path.Combine(_data, "Operator.json"), "{\"eventUrls\":{\"eventId\":\"streetfood1\"," + dates + "}}");

	static string[] Screens(string played) => played.Split(new[] { "> screen" }, StringSplitOptions.None);

	// The start after the first, which begins with the costume tutorial, played to its end.
	string SecondStart(params string[] commands) =>
		ScreensAndPlotPointTests.PlayHostOn(_data, new[] { "wait 2" }.Concat(ScreensAndPlotPointTests.CostumeTutorial).Concat(commands).ToArray());

	// "Back to the city" opens the leave dialog: Stay keeps the event, Leave returns to the main park with its save. The first
	// opening of the event's leaderboard, which has rewards, plays its rewards tutorial over it; the next opening does not.
	[Fact]
	public void LeavingTheEventReturnsToTheMainParkStayingKeepsTheEventAndItsLeaderboardsTutorialPlaysOnce()
	{
		string[] screens = Screens(SecondStart("screen", "tap EventButtonContainer", "wait 1", "tap OkButton",
			"wait 5", "tap EventButtonContainer", "wait 1", "tap CancelButton", "wait 1", "screen", "tap LeaderboardButton", "wait 2", "screen", "tap TextPanel",
			"tap CloseButton", "wait 1", "tap LeaderboardButton", "wait 2", "screen", "tap CloseButton", "wait 1", "tap EventButtonContainer", "wait 1", "tap OkButton", "wait 5", "screen"));
		Assert.Contains("tap EventButtonContainer  \"Street Food Week\"", screens[1]);
		Assert.Contains("tap EventButtonContainer  \"Back to the city\"", screens[2]);
		Assert.DoesNotContain("[over]", screens[2]);
		Assert.Contains("tap TextPanel  \"Julian\"  \"Climb the leaderboard!", screens[3]);
		Assert.Contains("[over] EventLeaderboardDialog", screens[3]);
		Assert.Contains("[over] EventLeaderboardDialog", screens[4]);
		Assert.DoesNotContain("TextPanel", screens[4]);
		Assert.Contains("\"Season 2 Goals\"", screens[5]);
		Assert.Contains("tap EventButtonContainer  \"Street Food Week\"", screens[5]);
	}

	// Another player's saved progress ranks first; at the event's end the player, second, collects the second tier's liquor:
	// the whole amount its dialog shows. That player is also a Facebook friend of the player, who logged in: the final
	// results' Friends tab lists him with his score. That start, the one after the costume tutorial's, plays the shards tutorial first
	// (the second season is its season), not the costume's again: Lenny's shards are credited, and his card counts them.
	[Fact]
	public void AfterTheShardsTutorialTheEventsFinalRankingGrantsTheRewardOfThePlayersTier()
	{
		File.WriteAllText(Path.Combine(_data, "Facebook.json"), "{\"123456789012345\":\"Other\"}");
		SecondStart("tap FacebookConnectButton", "wait 1", "tap FacebookPromptDialog/Button", "wait 1", "tap YesButton", "wait 2", "tap CloseButton", "wait 1",
			"tap EventButtonContainer", "wait 1", "tap OkButton", "wait 5");
		string saves = Path.Combine(_data, "Backend.json");
		File.WriteAllText(saves, File.ReadAllText(saves).Replace("\"players\":{", "\"players\":{\"android/other-device\":{\"uid\":99,\"savedAt\":1,\"gameService\":\"\","
			+ "\"data\":{\"user\":\"{\\\"user\\\":{\\\"userData\\\":{\\\"eventSummaryState\\\":{\\\"~type\\\":\\\"EventSummaryState, Game\\\",\\\"~guid\\\":\\\"other\\\","
			+ "\\\"eventID\\\":\\\"streetfood1\\\",\\\"progress\\\":900.0},"
			+ "\\\"facebookConnectState\\\":{\\\"facebookAppId\\\":\\\"123456789012345\\\"}}}}\"}},"));
		Operator("\"startDate\":-1440,\"expireDate\":-1");
		string[] screens = Screens(ScreensAndPlotPointTests.PlayHostOn(_data, "wait 3", "screen", "tap TextPanel", "tap CharacterScreenButton", "wait 1", "screen",
			"tap TextPanel", "tap CloseButton", "wait 1", "tap EventButtonContainer", "wait 2", "tap EventCompleteDialog/CollectButton", "wait 3",
			"tap FriendsTab", "wait 2", "screen", "tap RewardsButton", "wait 2", "screen", "tap ContinueButton", "wait 3"));
		Assert.Contains("tap TextPanel  \"Julian\"  \"Lenny's shards!", screens[1]);
		Assert.InRange(int.Parse(Regex.Match(screens[2], "\"LENNY\"  \"([0-9]+)/10\"").Groups[1].Value), 5, 10);
		Assert.Contains("\"#1\"\n  \"Other\"\n  \"900\"", screens[3].Replace("\r", ""));
		Assert.Contains("[over] RewardTierDialog", screens[4]);
		Assert.Contains("\"Rank 2\"", screens[4]);
		Assert.Equal(Regex.Match(screens[4], "\"x([0-9]+)\"").Groups[1].Value + ".0",
			Regex.Match(File.ReadAllText(Path.Combine(_data, "localStore_progress.json")), "\"liquors\":([0-9.]+)").Groups[1].Value);
	}
}
