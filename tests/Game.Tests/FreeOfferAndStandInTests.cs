using System;
using System.IO;
using Xunit;

public class FreeOfferAndStandInTests
{
	// The Twitter offer as a player meets it: its link leaves the game, the next command brings the game back, and the
	// return credits the offer's 5 hash coins, once, into the save and the HUD (its coins flown in, not shown twice).
	[Fact]
	public void FreeOfferTwitterLinkCreditsItsCoinsWhenTheGameComesBack()
	{
		string data = Path.Combine(Path.GetTempPath(), "t-offer-" + Guid.NewGuid().ToString("N"));
		try
		{
			string[] screens = ScreensAndPlotPointTests.PlayHostOn(data, "tap StoreScreenButton",
				"tap Canvas/ScreenManager/StoreScreen/Scroller/Content/Trunks/Container/TrunkCard(Clone) #2", "wait 1", "tap TrunkConfirmDialog/BuyButton",
				"wait 1", "tap FreeHashcoinsButton", "wait 1", "tap TwitterButton", "wait 1", "screen", "tap YesButton", "wait 2", "screen")
				.Split(new[] { "> screen" }, StringSplitOptions.None);
			Assert.Contains("[OpenURL] http://www.studio.example/twitter/", screens[0]);
			Assert.Contains("\"You got 5 Hash Coins!\"", screens[1]);
			Assert.DoesNotContain("PurchaseSuccessfulDialog", screens[2]);
			Assert.Contains("tap AddButton\n  \"5\"", screens[2].Replace("\r", ""));
			Assert.Contains("\"hashCoins\":5.0", File.ReadAllText(Path.Combine(data, "localStore_user.json")));
		}
		finally
		{
			Directory.Delete(data, true);
		}
	}
}
