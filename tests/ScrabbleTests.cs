/*
 * Drives the Scrabble screens of the Portal scene through a Harness that runs scripted steps
 * ("open", "click", "call", "wait", "set"), queues server answers with Answer, and records
 * requests, toasts, output lines and PlayerPrefs. Most tests reach the market list through
 * Markets, then pick a card or banner, which writes the chosen market id to PlayerPrefs. Later
 * steps read that id back, along with the play id: confirming, the game clock, and the score and
 * leaderboard calls. Scene loads show up as "[scene]" output lines. Downloaded bundles are checked
 * as files under Application.persistentDataPath, so the bundle tests also cover the cache path.
 */
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Scrabble: market list, choosing and confirming a market, the game clock and
/// hand-back, score and leaderboard calls, leaderboard, awards, history with graph, and games
/// opened from bundles.
/// </summary>
public class ScrabbleTests
{
    /// <summary>
    /// Intro messages compared verbatim against intromsg: Free for zero-fee markets, Paid for the
    /// market with a Rs 20 entry fee.
    /// </summary>
    const string Free = "Hey!! Practice for free every time and get one step close to win!";
    const string Paid = "Hey!! Get ready to play. Rs: 20 will be deducted from your wallet for this Scrabble market.";

    /// <summary>
    /// Reaches a filled market list by opening the dashboard and then asking ScrbMarketList to
    /// rebuild its cards, as the non-fromStart case of the first test does when gotoScrMlist is not
    /// set.
    /// </summary>
    static void Markets(Harness h)
    {
        h.StartAtMainPage();
        h.Run("open Scrabbledashboard", "call ScrbMarketList Scrmrktupdatelist");
    }

    /// <summary>
    /// Where a downloaded bundle is expected to be written; the tests use its existence to tell
    /// whether a download was saved.
    /// </summary>
    static string Bundle(string name) => Path.Combine(Application.persistentDataPath, name);

    /// <summary>
    /// Runs twice. With gotoScrMlist set, opening the dashboard fills the list by itself; without
    /// it, the list is filled by an explicit call. Both paths must clear the preference and give
    /// the same three cards.
    /// </summary>
    [Theory, InlineData(false), InlineData(true)]
    public void MarketListShowsCardsIconsAndBanners(bool fromStart)
    {
        using var h = new Harness();
        if (fromStart) PlayerPrefs.SetString("gotoScrMlist", "Mylist");
        h.StartAtMainPage();
        h.Run("open Scrabbledashboard");
        if (!fromStart) h.Run("call ScrbMarketList Scrmrktupdatelist");
        Assert.Equal("", PlayerPrefs.GetString("gotoScrMlist"));
        Assert.Equal(3, h.Obj("ScrbMarketList").transform.childCount);
        // Card children 1 to 6 hold date, duration, fee, name, prize and a count. The free card's
        // prize slot is empty and its children 8 and 9 stay hidden, while the paid card shows
        // both.
        Assert.Equal(new[] { "Date 2025-06-05 Time 10:00", "5:00 Min", "Free", "Scrabble Free Practice", "", "150" },
            Enumerable.Range(1, 6).Select(i => h.Text("ScrbMarketList/0/" + i)));
        Assert.False(h.Active("ScrbMarketList/0/8") || h.Active("ScrbMarketList/0/9"));
        Assert.Equal(new[] { "10:00 Min", "Rs 20", "Scrabble Noon Cup", "Rs 500", "250" },
            new[] { 2, 3, 4, 5, 6 }.Select(i => h.Text("ScrbMarketList/1/" + i)));
        Assert.True(h.Active("ScrbMarketList/1/8") && h.Active("ScrbMarketList/1/9"));
        // Every card's animated icon must be built from frames whose names never contain "icon".
        foreach (var card in new[] { 0, 1, 2 })
            Assert.All(h.Obj("ScrbMarketList/" + card + "/0").GetComponent<AnimationimgGIF>().animatedimages,
                s => Assert.DoesNotContain("icon", s.name));
        // Only one of the three markets is flagged as a banner, so exactly one banner with a
        // sprite is expected.
        Assert.Equal(1, h.Obj("BannerContent").transform.childCount);
        Assert.NotNull(h.Sprite("BannerContent/0"));

        // Clearing keeps one card, the template that later rebuilds copy.
        h.Run("call ScrbMarketList scrclearmrklist");
        Assert.Equal(1, h.Obj("ScrbMarketList").transform.childCount);

        // A one-market answer marked as a banner. After rebuilding, the banner strip still has one
        // child, so the strip is replaced rather than appended to, and clicking the new card
        // stores id 21.
        h.Answer("scrb-open-market-list", "{\"market\": [{\"id\": \"21\", \"type\": \"free\", \"entry_fee\": \"0\", \"is_playable\": true, \"is_banner\": \"Yes\"}]}");
        h.Run("call ScrbMarketList Scrmrktupdatelist", "click ScrbMarketList/0");
        Assert.Equal("21", PlayerPrefs.GetString("active-scrabble-market-id"));
        Assert.Equal(1, h.Obj("BannerContent").transform.childCount);
    }

    /// <summary>
    /// Each case clicks a card or banner at a given wallet balance. It expects either the intro
    /// panel with the stored id, or a refusal toast with an empty id. The Rs 20 market is accepted
    /// at "20" and refused at "10". The free market is accepted even with an empty balance. Card 2
    /// is refused for its opening time whatever the balance.
    /// </summary>
    [Theory]
    [InlineData("ScrbMarketList/0", "200.50", "11", Free, null)]
    [InlineData("BannerContent/0", "200.50", "11", Free, null)]
    [InlineData("ScrbMarketList/0", "", "11", Free, null)]
    [InlineData("ScrbMarketList/1", "200.50", "12", Paid, null)]
    [InlineData("ScrbMarketList/1", "20", "12", Paid, null)]
    [InlineData("ScrbMarketList/1", "10", "", null, "your wallet balance is not sufficient to play this game")]
    [InlineData("ScrbMarketList/2", "200.50", "", null, "This market opens at 18:00")]
    public void ChoosingAMarketConfirmsOrRefuses(string target, string balance, string id, string intro, string toast)
    {
        using var h = new Harness();
        Markets(h);
        PlayerPrefs.SetString("walletbalance", balance);
        h.Run("click " + target);
        Assert.Equal(id, PlayerPrefs.GetString("active-scrabble-market-id"));
        Assert.Equal(intro != null, h.Active("IntroNConfirmation"));
        if (intro != null) Assert.Equal(intro, h.Text("intromsg"));
        // The Wallet panel opens only for the balance refusal, the one toast starting with "your".
        Assert.Equal(toast != null && toast.StartsWith("your"), h.Active("Wallet"));
        // Only toasts equal to the expected one are counted, so unrelated toasts are ignored, but
        // the expected toast must appear exactly once.
        Assert.Equal(toast == null ? new string[0] : new[] { toast }, h.Toasts.Where(t => t == toast));
    }

    /// <summary>
    /// The confirm answer's status decides the outcome. True loads the scrabbleblackwhite scene,
    /// stores play_id 9002 and saves the bundle file. False stores no play id and hides the loading
    /// page.
    /// </summary>
    [Theory, InlineData(true), InlineData(false)]
    public void ConfirmToPlayLoadsTheGameFromItsBundle(bool status)
    {
        using var h = new Harness();
        h.Answer("scrb-confirm-to-play", "{\"status\": " + status.ToString().ToLower() + ", \"play_id\": \"9002\"}");
        Markets(h);
        // The test opens the loading page before confirming, so the false case can show it being
        // closed again.
        h.Run("click ScrbMarketList/1", "open Loadingpage", "click ConfirmPlay");
        // The confirm request must carry the clicked market's id, 12 for card 1.
        Assert.Equal("12", h.Requests("scrb-confirm-to-play").Single().Form["open_market_id"]);
        Assert.Equal(status, h.Output.Contains("[scene] scrabbleblackwhite"));
        Assert.Equal(status ? "9002" : "", PlayerPrefs.GetString("active-scrabble-play-id"));
        Assert.Equal(status, File.Exists(Bundle("scrabbleblackwhite")));
        if (!status) Assert.False(h.Active("Loadingpage"));
    }

    /// <summary>
    /// A play_time of "1" gives a slider maximum of 60, one minute counted in seconds. After
    /// startClock and 10 seconds, the text reads 00:50 or 00:51 and the slider sits near 50.
    /// Waiting 51 more seconds passes the 60-second limit, and the clock hands back to the Portal
    /// with the dashboard showing.
    /// </summary>
    [Fact]
    public void GameClockRunsDownAndHandsBackToTheDashboard()
    {
        using var h = new Harness();
        h.Answer("scrb-active-market-detail", "{\"status\": true, \"data\": {\"play_time\": \"1\"}}");
        Markets(h);
        h.Run("click ScrbMarketList/0", "click ConfirmPlay");
        // Confirming the free market fetches its detail once, with market id 11 in the path.
        Assert.Single(h.Requests("scrb-active-market-detail/11"));
        Assert.Equal(60f, h.Obj("healthslider").GetComponent<Slider>().maxValue);
        h.Run("call CounterClock startClock", "wait 10");
        Assert.Matches("^00:5[01]$", h.Text("timeText"));
        Assert.InRange(h.Obj("healthslider").GetComponent<Slider>().value, 49.5f, 50.5f);
        h.Run("wait 51");
        // The redirect preference names the game to return to, and the last scene line must be
        // Portal with the three cards rebuilt.
        Assert.Equal("scrabble", PlayerPrefs.GetString("redirectmarketgame"));
        Assert.Equal("[scene] Portal", h.Output.Last(l => l.StartsWith("[scene]")));
        Assert.True(h.Active("Scrabbledashboard"));
        Assert.Equal(3, h.Obj("ScrbMarketList").transform.childCount);
    }

    /// <summary>
    /// Real time spent paused must still come off the clock. A sleep of 1800 ms plus a 0.02 s wait
    /// means at least 1.82 s lost, and the upper bound of 4 leaves room for slow runs.
    /// </summary>
    [Fact]
    public void PauseIsDeductedFromTheClock()
    {
        using var h = new Harness();
        // Starts without the main page and loads the game scene directly, so the market id has to
        // be set by hand first.
        h.Start();
        PlayerPrefs.SetString("active-scrabble-market-id", "11");
        h.Run("call SceneControl LoadScene scrabbleblackwhite", "call CounterClock startClock", "wait 1");
        var clock = h.Obj("CounterClock").GetComponent<CounterClock>();
        var before = clock.timeRemaining;
        h.Run("pause");
        Thread.Sleep(1800);
        h.Run("resume", "wait 0.02");
        Assert.InRange(before - clock.timeRemaining, 1.82f, 4f);
    }

    /// <summary>
    /// With market 12 and play 9001 stored, the score call posts play_id with a score of 120. The
    /// leaderboard call fetches the board for market 12 and keeps three rows, ordered by descending
    /// score.
    /// </summary>
    [Fact]
    public void ScorePostAndLeaderboardCall()
    {
        using var h = new Harness();
        Markets(h);
        PlayerPrefs.SetString("active-scrabble-market-id", "12");
        PlayerPrefs.SetString("active-scrabble-play-id", "9001");
        h.Run("call ScrbMarketList scrabbleupdatescore", "call ScrbMarketList scrabbleleaderboard");
        var post = h.Requests("scrb-update-market-play-score").Single();
        Assert.Equal(("9001", "120"), (post.Form["play_id"], post.Form["score"]));
        Assert.Single(h.Requests("scrb-get-leaderboard/12"));
        var board = h.Obj("ScrbMarketList").GetComponent<ScrbMarketList>().ScrbLeaderBoardList;
        Assert.Equal(new[] { "Ravi 240", "Ash 180", "Meera 120" }, board.Select(r => r.playername + " " + r.score));
    }

    /// <summary>
    /// Opening the closed-market history panel loads the leaderboard for the stored market. The
    /// scrbplayer fields show the rank-2 entry. Each of the three rows gets a name at child 1, an
    /// avatar at child 3 and a nested image at 0/0/0.
    /// </summary>
    [Fact]
    public void LeaderboardScreenShowsOwnRankAndRankers()
    {
        using var h = new Harness();
        h.StartAtMainPage();
        PlayerPrefs.SetString("active-scrabble-market-id", "12");
        h.Run("open Closemrkthistry");
        Assert.Single(h.Requests("scrb-get-leaderboard/12"));
        Assert.Equal(("Ash", "2", "180"), (h.Text("scrbplayername"), h.Text("scrbplayerrank"), h.Text("scrbplayerscore")));
        Assert.NotNull(h.Sprite("scrbplayerimg"));
        Assert.Equal(3, h.Obj("ScrabbleManager").transform.childCount);
        Assert.Equal(new[] { "Ravi", "Ash", "Meera" }, Enumerable.Range(0, 3).Select(i => h.Text("ScrabbleManager/" + i + "/1")));
        Assert.All(Enumerable.Range(0, 3), i => Assert.NotNull(h.Sprite("ScrabbleManager/" + i + "/3")));
        Assert.All(Enumerable.Range(0, 3), i => Assert.NotNull(h.Sprite("ScrabbleManager/" + i + "/0/0/0")));
    }

    /// <summary>
    /// The award screen fills the played and winning counts and the nickname. Row 1 of the two
    /// children carries a win's title, time, score and prize, and awardLoader must be hidden once
    /// loading ends.
    /// </summary>
    [Fact]
    public void AwardsShowCountsAndARowPerWin()
    {
        using var h = new Harness();
        h.StartAtMainPage();
        h.Run("open StatisticsScrabble");
        Assert.Equal(("12", "2", "Ash"), (h.Text("played_count"), h.Text("winning_count"), h.Text("awardplayernickname")));
        Assert.Equal(2, h.Obj("ScrbAwardList").transform.childCount);
        Assert.Equal(new[] { "Weekend Special", "2025-05-25 18:00", "Score : 210", "Rs 250" },
            Enumerable.Range(1, 4).Select(i => h.Text("ScrbAwardList/1/" + i)));
        Assert.True(h.Active("ScrbAwardList/1"));
        Assert.False(h.Active("awardLoader"));
    }

    /// <summary>
    /// The graph case keeps graph.json. The other case deletes it so the graph request fails, and
    /// the history rows must still fill and histLoader still hide.
    /// </summary>
    [Theory, InlineData(true), InlineData(false)]
    public void HistoryRowsBadgesAndGraph(bool graph)
    {
        using var h = new Harness();
        if (!graph) File.Delete(Path.Combine(h.DataFolder, "restapi/api/v1/graph.json"));
        h.StartAtMainPage();
        h.Run("open StatisticsScrabble", "wait 0.02");
        Assert.Equal(new[] { "Noon Cup", "2025-06-01 12:00", "Score : 240" }, Enumerable.Range(1, 3).Select(i => h.Text("ScrbHistory/0/" + i)));
        Assert.NotNull(h.Sprite("ScrbHistory/0/0/0/0"));
        // Children 4 to 6 are status badges: the first row shows 4 and 6, the second only 5.
        Assert.Equal(new[] { true, false, true }, new[] { 4, 5, 6 }.Select(i => h.Active("ScrbHistory/0/" + i)));
        Assert.NotNull(h.Sprite("ScrbHistory/0/4"));
        Assert.Equal(new[] { false, true, false }, new[] { 4, 5, 6 }.Select(i => h.Active("ScrbHistory/1/" + i)));
        Assert.False(h.Active("histLoader"));
        if (!graph) return;

        // Six date labels, and six score labels stepping by 50 from 0 to 250.
        Assert.Equal(new[] { "01 Jun", "02 Jun", "03 Jun", "04 Jun", "05 Jun", "06 Jun" }, Enumerable.Range(1, 6).Select(i => h.Text("Text Date(" + i + ")")));
        Assert.Equal(new[] { "0", "50", "100", "150", "200", "250" }, Enumerable.Range(1, 6).Select(i => h.Text("Text Score(" + i + ")")));
        var points = Enumerable.Range(1, 6).Select(i => h.Obj("Circle (" + i + ")").GetComponent<RectTransform>()).ToList();
        // Circle heights equal the plotted scores one to one.
        Assert.Equal(new[] { 120f, 80f, 200f, 150f, 240f, 180f }, points.Select(p => p.position.y));
        // Each circle's first child is its connecting line. Its width must match the distance to
        // the next circle within three decimals, and the last circle has no line.
        for (var i = 0; i < 5; i++)
            Assert.Equal((points[i + 1].anchoredPosition - points[i].anchoredPosition).magnitude,
                points[i].GetChild(0).GetComponent<RectTransform>().sizeDelta.x, 3);
        Assert.Equal(0, points[5].childCount);
    }

    /// <summary>
    /// Each named scene downloads its bundle once from the android05 path, opens, and leaves the
    /// file on disk. For TickTackToe the bundle name is the lowercased scene name. "chess" has no
    /// bundle, so there is no request, no scene and no file.
    /// </summary>
    [Theory]
    [InlineData("TickTackToe", "ticktacktoe")]
    [InlineData("snakegame", "snakegame")]
    [InlineData("video", "video")]
    [InlineData("scrabbleblackwhite", "scrabbleblackwhite")]
    [InlineData("scrableintrovideo", "scrableintrovideo")]
    [InlineData("chess", null)]
    public void LoadSceneDownloadsTheBundleAndOpensTheScene(string scene, string bundle)
    {
        using var h = new Harness();
        h.Start();
        h.Run("call SceneControl LoadScene " + scene);
        Assert.Equal(bundle == null ? 0 : 1, h.Requests("/assetbundle/android/android05/" + bundle).Count);
        Assert.Equal(bundle != null, h.Output.Contains("[scene] " + scene));
        // For chess the bundle is null, so the existence check falls back to the scene name.
        Assert.Equal(bundle != null, File.Exists(Bundle(bundle ?? scene)));
    }

    /// <summary>
    /// The first load finds the bundle already copied to disk. After the file is deleted and the
    /// Portal reloaded, the second load still opens the scene. Since neither load made a request,
    /// the bundle must have been reused from memory.
    /// </summary>
    [Fact]
    public void BundleComesFromDiskThenFromMemory()
    {
        using var h = new Harness();
        h.Start();
        File.Copy(Path.Combine(h.DataFolder, "assetbundle/android/android05/video"), Bundle("video"));
        h.Run("call SceneControl LoadScene video");
        Assert.Equal(1, h.Output.Count(l => l == "[scene] video"));
        File.Delete(Bundle("video"));
        // Changes scene directly through SceneManager, then RunUntilIdle lets the change finish
        // before the next step.
        SceneManager.LoadScene("Portal");
        EngineHost.RunUntilIdle();
        h.Run("call SceneControl LoadScene video");
        Assert.Equal(2, h.Output.Count(l => l == "[scene] video"));
        Assert.Empty(h.Requests("/assetbundle/android/android05/video"));
    }

    /// <summary>
    /// With the served bundle deleted, the download fails: a toast appears, the scene never loads
    /// and SceneControl stays active.
    /// </summary>
    [Fact]
    public void FailedDownloadToastsAndStays()
    {
        using var h = new Harness();
        File.Delete(Path.Combine(h.DataFolder, "assetbundle/android/android05/video"));
        h.Start();
        h.Run("call SceneControl LoadScene video");
        Assert.Contains("File not downloaded", h.Toasts);
        Assert.DoesNotContain("[scene] video", h.Output);
        Assert.True(h.Active("SceneControl"));
    }
}
