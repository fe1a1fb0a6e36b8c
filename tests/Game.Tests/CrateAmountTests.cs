using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class CrateAmountTests
{
	// The store's free crate played from the start: its cash card shows the cash its item credited (cashIn), and the
	// trunkOpened report gives the same amount after the crate's own cash grant.
	[Fact]
	public void CrateCashCardShowsTheAmountCreditedAndReported()
	{
		string data = Path.Combine(Path.GetTempPath(), "t-crate-" + Guid.NewGuid().ToString("N"));
		try
		{
			string played = ScreensAndPlotPointTests.PlayHostOn(data, "tap StoreScreenButton", "tap TimerTrunkCard(Clone)", "wait 1",
				"tap Crowbar", "wait 1", "screen", "tap TapArea", "tap TapArea", "tap TapArea", "tap TapArea", "tap TapArea", "tap TapArea", "wait 8");
			string shown = Regex.Match(played, "\"CASH\"\\s+\"x(\\d+)\"").Groups[1].Value;
			Assert.NotEqual("", shown);
			Assert.Contains("\"amount_base\":\"" + shown + ".000\"", played);
			Assert.Matches("\"reward\":\"cash,\\d+\\|cash," + shown + "\\|", played);
		}
		finally
		{
			Directory.Delete(data, true);
		}
	}
}
