using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Played by typed commands on the built host: the map after two renovations in a row, and the store's lists on
/// every visit, right after an automation.
/// </summary>
public class RenovationAndStoreListTests
{
	const string Diner = "tap MapPanelItemLeft(Clone)/BuyButton";
	const string Gift = "{\"cash\":1000000,\"liquor\":50,\"card\":{\"card\":\"diner\",\"amount\":10}}";
	const string Renovate = "tap Canvas/ScreenManager/BusinessUpgradeScreen/Scroller/Content/ActiveBusinessList/BusinessUpgradePanelItem(Clone)/Renovate/Button #2";

	// The first start played to the Corner Shop's first collect (the end of its intro), then a start after it with the operator's gift, taken
	// once the costume tutorial is played: what the commands show.
	static string[] PlayWithGift(string gift, params string[] commands)
	{
		string data = Path.Combine(Path.GetTempPath(), "t-renovation-" + Guid.NewGuid().ToString("N"));
		try
		{
			ScreensAndPlotPointTests.PlayHostOn(data, "tap NextButton", "wait 1.5", "tap NextButton", "wait 2", "tap AcceptButton",
				"wait 1.5", "tap GoButton", "wait 1", "tap TextPanel", "tap TextPanel", "wait 1", "tap TextPanel", "wait 1",
				"tap Canvas/ScreenManager/MapScreen/MapScroller/MapContainer/BusinessList/MapPanelItemRight(Clone)/BuyButton #2", "wait 1.5", "tap ContinueButton",
				"wait 10", "tap CollectButton", "wait 2");
			File.WriteAllText(Path.Combine(data, "Operator.json"), "{\"credits\":{\"1\":{\"gift1\":{\"message\":\"Gift\",\"creditItems\":"
				+ gift + "}}}}");
			string[] commandsAfterGift = new[] { "wait 2" }.Concat(ScreensAndPlotPointTests.CostumeTutorial).Concat(new[] { "tap OkButtonHolder" })
				.Concat(commands).ToArray();
			return ScreensAndPlotPointTests.PlayHostOn(data, commandsAfterGift).Split(new[] { "> screen" }, StringSplitOptions.None);
		}
		finally
		{
			Directory.Delete(data, true);
		}
	}

	// The second renovation's display ends, so the map comes back with its HUD and the doubled payout.
	[Fact]
	public void TwoRenovationsInARowReturnToTheMap()
	{
		string[] screens = PlayWithGift(Gift, "wait 1", Diner, "wait 1.5", "tap ContinueButton", "wait 1", "tap BusinessScreenButton", "wait 1",
			Renovate, "wait 1", "tap UpgradeButton", "wait 5", "tap BusinessScreenButton", "wait 1", Renovate, "wait 1", "tap UpgradeButton", "wait 5", "screen");
		Assert.Contains("[screen] MapScreen", screens[1]);
		Assert.Contains("tap BusinessScreenButton", screens[1]);
		Assert.Contains("\"120\"", screens[1]);
	}

	// An automation shows the time skips at once, and a second visit lists every card again.
	[Fact]
	public void StoreListsItsCardsOnEveryVisitRightAfterAnAutomation()
	{
		string[] screens = PlayWithGift(Gift, "wait 1", "tap AutoCollectBuyButton", "wait 1.5", "tap BuyAutoCollectDialog/BuyButton", "wait 3",
			"tap StoreScreenButton", "wait 1", "screen", "tap CloseButton", "wait 1", "tap StoreScreenButton", "wait 1", "screen");
		for (int visit = 1; visit <= 2; visit++)
			foreach (string card in new[] { "TrunkCard(Clone) #3", "StoreCharacterCard(Clone) #3", "PurchasableHashCoinCard(Clone) #3", "TimeSkipCard(Clone) #2" })
				Assert.Contains(card, screens[visit]);
	}

	// The first goal's plot point sends the player to the store's free crate; once it is closed, its notification popup
	// asks, and its yes leaves the device the free crate's notification at its next opening. The starter pack, opened
	// from the HUD, leaves its reminder and last chance.
	[Fact]
	public void FirstGoalLeadsToTheFreeCrateWhosePopupSchedulesItsNotification()
	{
		var claim = new List<string> { "wait 1", "tap EasyGoal/ClaimButton", "wait 2", "tap GoalClaimedDialog/ClaimButton", "wait 2", "tap Crowbar", "wait 1" };
		for (int i = 0; i < 9; i++) claim.AddRange(new[] { "tap TapArea", "wait 1" });
		claim.AddRange(new[] { "tap TextPanel", "wait 1", "tap CloseButton", "wait 1", "tap TextPanel", "wait 1", "tap StoreScreenButton", "wait 2",
			"tap TimerTrunkCard(Clone)", "wait 1", "tap Crowbar", "wait 1" });
		for (int i = 0; i < 6; i++) claim.AddRange(new[] { "tap TapArea", "wait 1" });
		claim.AddRange(new[] { "screen", "tap YesButton", "wait 6", "tap CloseButton", "wait 1", "tap PromoAttract/Container", "wait 1" });
		string[] screens = PlayWithGift(Gift, claim.ToArray());
		Assert.Contains("[over] NotificationPermissionsDialog\n  \"Notifications\"\n  \"Want a note when your next free crate is ready?\"", screens[1].Replace("\r", ""));
		TimeSpan at = TimeSpan.Parse(Regex.Match(screens[1], @"\[device\] notification TimerTrunk at ([0-9]+:[0-9]+:[0-9]+)").Groups[1].Value);
		Assert.InRange(((at - DateTime.Now.AddHours(4).TimeOfDay).TotalMinutes + 36 * 60) % (24 * 60) - 12 * 60, -5, 5);
		Assert.Contains("[device] notification PromoReminder at ", screens[1]);
		Assert.Contains("[device] notification PromoLastChance at ", screens[1]);
	}

	// Lenny's unlock by the operator's gift of his shards plays his reveal to its end: the map's buttons come back, and the
	// gallery counts him.
	[Fact]
	public void LennysUnlockReturnsToTheMapAndTheGalleryCountsHim()
	{
		string[] screens = PlayWithGift("{\"shard\":{\"shard\":\"lennyshards\",\"amount\":10}}", "wait 1", "tap CharacterScreenButton", "wait 1",
			"tap LockedCharacterShardsCard(Clone)", "wait 1", "tap CloseButton", "wait 10", "screen", "tap SwagScreenButton", "wait 1", "screen");
		Assert.Contains("tap MultiBuyButton\n", screens[1].Replace("\r", ""));
		Assert.Contains("\"Characters Owned: 4/4\"", screens[2]);
	}
}
