using System.Linq;
using GameStart;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;

// Platform services as the main menu joins them: the store (PurchaseManager, PurchaserUnity) and
// analytics (AnalyticsManager). Nothing in the game unlocks an achievement, so none is tested.
public class PlatformTests
{
    static string TextOn(string name) => Host.FindActive(name).GetComponent<Text>().text;

    // The store answers unpaid (and offline): the buy screen sells nothing and the episode stays locked.
    [Fact]
    public void AnUnboughtEpisodeStaysLockedAndCannotBeBought()
    {
        using var game = new TestGame();
        Assert.Equal("Available now", TextOn("Ep2PlayButtonText"));
        game.Host.Execute("click Ep2PlayButton");   // turns to its page
        game.Host.Execute("click Ep2PlayButton");
        Assert.NotNull(Host.FindActive("BuyEpisodes"));
        game.Host.Execute("click BuyButton");        // episode 2's
        game.Host.Execute("click CloseButton");
        game.Host.Execute("click Ep2PlayButton");
        Assert.NotNull(Host.FindActive("BuyEpisodes"));
        Assert.Equal("Available now", TextOn("Ep2PlayButtonText"));
    }

    // Marked bought in the store (episode 3, so the other tests keep episode 2 unbought), the episode
    // passes the purchase check: the menu asks for the episodes before it, not for a purchase.
    [Fact]
    public void AnEpisodeTheStoreReportsBoughtOpens()
    {
        Stores.TestStore.MarkPurchased(PurchaseManager.PRODUCT_EPISODE3);
        using var game = new TestGame();
        Assert.Equal("Finish the last episode first.", TextOn("Ep3PlayButtonText"));
        game.Host.Execute("click Ep3PlayButton");
        game.Host.Execute("click Ep3PlayButton");
        Assert.Null(Host.FindActive("BuyEpisodes"));
        Assert.Equal("Finish the previous episode first.", TextOn("Message"));
    }

    [Fact]
    public void StartingAnEpisodeLogsPlay()
    {
        using var game = new TestGame();
        Analytics.events.Clear();
        game.Host.Execute("click Ep1PlayButton");
        game.Host.Execute("click HardToggle");
        game.Host.Execute("click ContinueButton");
        var play = Analytics.events.Single(e => e.Key == "Play").Value;
        Assert.Equal("Hard", play["difficulty"]);
    }
}
