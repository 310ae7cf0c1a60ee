/*
 * Exercises the Snake dashboard through the same Harness as the Scrabble tests. AtSnakeDashboard
 * sets gotoSnkMlist and can rewrite the wallet balance in verify-mpin.json before opening the
 * dashboard, so the list fills itself. Clicking a card stores active-snake-market-id, which the
 * leaderboard, confirmation and score calls then read. Confirming also stores active-snake-play-id
 * for the later score post. Past-result blocks are built from a template that must survive a
 * failed load, and filter tests check the query built from toggles and dates. The rest covers
 * boot, the offline notification, button animation, loader spin, icon frames and banner snapping.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Snake contests, start-up, the offline notification and the small UI parts, through the Portal
/// scene against the server stand-in.
/// </summary>
public class SnakeTests
{
    /// <summary>
    /// Intro text expected for the free market, whether reached from its card or its banner.
    /// </summary>
    const string Practice = "Hey!! Practice for free every time and get one step close to win!";

    /// <summary>
    /// The balance is patched into the login answer by replacing the quoted text "200.50"; the
    /// default value skips the rewrite. Setting gotoSnkMlist makes opening the dashboard fill the
    /// market list without an explicit update call.
    /// </summary>
    static Harness AtSnakeDashboard(string balance = "200.50")
    {
        var h = new Harness();
        if (balance != "200.50")
            File.WriteAllText(h.DataFolder + "/restapi/api/v1/verify-mpin.json",
                File.ReadAllText(h.DataFolder + "/restapi/api/v1/verify-mpin.json").Replace("\"200.50\"", "\"" + balance + "\""));
        PlayerPrefs.SetString("gotoSnkMlist", "Mylist");
        h.StartAtMainPage();
        h.Run("open Snakedashboard");
        return h;
    }

    /// <summary>
    /// The free card's prize slot is empty and its badges 8 and 9 are hidden. The paid card shows a
    /// Rs 20 fee, a Rs 500 prize and badge 9. The single banner must show a sprite other than one
    /// named snkbanner. Clearing leaves the template card, and a rebuild restores three cards while
    /// the banner strip stays at one.
    /// </summary>
    [Fact]
    public void OpeningTheDashboardFillsCardsAndBannersAndClearingKeepsOneCard()
    {
        using var h = AtSnakeDashboard();
        Assert.Equal("", PlayerPrefs.GetString("gotoSnkMlist"));
        Assert.Equal(3, h.Obj("SnakeMarketList").transform.childCount);
        Assert.Equal("Date 2025-06-05 Time 10:00", h.Text("SnakeMarketList/0/1"));
        Assert.Equal("5:00 Min", h.Text("SnakeMarketList/0/2"));
        Assert.Equal("Free", h.Text("SnakeMarketList/0/3"));
        Assert.Equal("Snake Free Practice", h.Text("SnakeMarketList/0/4"));
        Assert.Equal("", h.Text("SnakeMarketList/0/5"));
        Assert.Equal("150", h.Text("SnakeMarketList/0/6"));
        Assert.False(h.Active("SnakeMarketList/0/8") || h.Active("SnakeMarketList/0/9"));
        Assert.Equal("Rs 20", h.Text("SnakeMarketList/1/3"));
        Assert.Equal("Rs 500", h.Text("SnakeMarketList/1/5"));
        Assert.True(h.Active("SnakeMarketList/1/9"));
        Assert.Single(h.Obj("SnkBannerContent").transform);
        Assert.NotEqual("snkbanner", h.Sprite("SnkBannerContent/0").name);

        h.Run("call SnakeMarketList snkclearmrklist");
        Assert.Single(h.Obj("SnakeMarketList").transform);
        h.Run("call SnakeMarketList Snkmrktupdatelist");
        Assert.Equal(3, h.Obj("SnakeMarketList").transform.childCount);
        Assert.Equal("Snake Evening Grand", h.Text("SnakeMarketList/2/4"));
        Assert.Single(h.Obj("SnkBannerContent").transform);
    }

    /// <summary>
    /// The optional balance defaults to the fixture value. An empty balance still allows the free
    /// market, and "20.00" exactly covers the Rs 20 fee, so every case opens the confirmation
    /// without a toast.
    /// </summary>
    [Theory]
    [InlineData("SnakeMarketList/0", "21", Practice)]
    [InlineData("SnkBannerContent/0", "21", Practice)]
    [InlineData("SnakeMarketList/1", "22", "Hey!! Get ready to play. Rs: 20 will be deducted from your wallet for this snake market.")]
    [InlineData("SnakeMarketList/0", "21", Practice, "")]
    [InlineData("SnakeMarketList/1", "22", "Hey!! Get ready to play. Rs: 20 will be deducted from your wallet for this snake market.", "20.00")]
    public void ChoosingAPlayableMarketOpensTheConfirmation(string click, string id, string message, string balance = "200.50")
    {
        using var h = AtSnakeDashboard(balance);
        h.Run("click " + click);
        Assert.Equal(id, PlayerPrefs.GetString("active-snake-market-id"));
        Assert.True(h.Active("snkIntroNConfirmation"));
        Assert.Equal(message, h.Text("snkintromsg"));
        Assert.Empty(h.Toasts);
    }

    /// <summary>
    /// Card 2 is refused for its opening time at any balance. Card 1 at "10.00" is refused for
    /// balance and also opens the Wallet panel. Either way no market id is stored.
    /// </summary>
    [Theory]
    [InlineData("200.50", "SnakeMarketList/2", "This market opens at 18:00", false)]
    [InlineData("10.00", "SnakeMarketList/1", "your wallet balance is not sufficient to play this game", true)]
    public void ARefusedChoiceToastsAndLeavesTheConfirmationClosed(string balance, string click, string toast, bool wallet)
    {
        using var h = AtSnakeDashboard(balance);
        h.Run("click " + click);
        Assert.Equal(toast, h.Toasts.Last());
        Assert.False(h.Active("snkIntroNConfirmation"));
        Assert.Equal(wallet, h.Active("Wallet"));
        Assert.Equal("", PlayerPrefs.GetString("active-snake-market-id"));
    }

    /// <summary>
    /// Selecting card 1 stores id 22, which goes into the leaderboard path (through the method
    /// named scrabbleleaderboard on SnakeMarketList) and into the confirm request. The confirm
    /// answer yields play id 9001 and loads snakegame from its bundle once. Back on the main page,
    /// the score post sends that stored play id with score 120.
    /// </summary>
    [Fact]
    public void ConfirmingLoadsTheSnakeGameAndTheScoreAndLeaderboardCallsSendThePlay()
    {
        using var h = AtSnakeDashboard();
        h.Run("click SnakeMarketList/1", "call SnakeMarketList scrabbleleaderboard");
        var list = h.Obj("SnakeMarketList").GetComponent<SnakeMarketList>().SnkLeaderBoardList;
        Assert.Equal(new[] { "Ravi", "Ash", "Meera" }, list.Select(e => e.playername));
        Assert.Equal("240", list[0].score);
        Assert.Single(h.Requests("snake-get-leaderboard/22"));

        h.Run("click Button_animation");
        Assert.Equal("22", h.Requests("snake-confirm-to-play").Single().Form["open_market_id"]);
        Assert.Equal("9001", PlayerPrefs.GetString("active-snake-play-id"));
        Assert.Contains("[scene] snakegame", h.Output);
        Assert.Single(h.Requests("/assetbundle/android/android05/snakegame"));

        h.StartAtMainPage();
        h.Run("open Snakedashboard", "call SnakeMarketList snkupdatescore");
        var score = h.Requests("snake-update-market-play-score").Single().Form;
        Assert.Equal("9001", score["play_id"]);
        Assert.Equal("120", score["score"]);
    }

    /// <summary>
    /// A false confirm status hides snkLoadingpage again (the test opened it beforehand) and causes
    /// no scene load and no stored play id.
    /// </summary>
    [Fact]
    public void ARefusedConfirmationHidesTheLoadingPageAndStays()
    {
        using var h = AtSnakeDashboard();
        h.Answer("snake-confirm-to-play", "{\"status\": false, \"message\": \"Market closed\"}");
        h.Run("click SnakeMarketList/0", "open snkLoadingpage", "click Button_animation");
        Assert.Single(h.Requests("snake-confirm-to-play"));
        Assert.False(h.Active("snkLoadingpage"));
        Assert.DoesNotContain("[scene] snakegame", h.Output);
        Assert.Equal("", PlayerPrefs.GetString("active-snake-play-id"));
    }

    /// <summary>
    /// Opening the leaderboard after selecting market 22 makes one request. The snkplayer fields
    /// show the rank-2 entry. Each of the three rows has a name at child 1, an image at child 3 and
    /// a nested image at 0/0/0.
    /// </summary>
    [Fact]
    public void TheLeaderboardShowsOwnRankAndARowPerRanker()
    {
        using var h = AtSnakeDashboard();
        h.Run("click SnakeMarketList/1", "open snkLeaderboardPanel");
        Assert.Single(h.Requests("snake-get-leaderboard/22"));
        Assert.Equal("Ash", h.Text("snkplayername"));
        Assert.Equal("2", h.Text("snkplayerrank"));
        Assert.Equal("180", h.Text("snkplayerscore"));
        Assert.Equal(3, h.Obj("Snakeleaderboard").transform.childCount);
        Assert.Equal("Meera", h.Text("Snakeleaderboard/2/1"));
        Assert.NotNull(h.Sprite("Snakeleaderboard/2/3"));
        Assert.NotNull(h.Sprite("Snakeleaderboard/2/0/0/0"));
        Assert.NotNull(h.Sprite("snkplayerimg"));
    }

    /// <summary>
    /// A false status leaves only the template row named snkLbRow and an empty rank field.
    /// </summary>
    [Fact]
    public void AFalseLeaderboardLeavesOnlyTheTemplateRow()
    {
        using var h = AtSnakeDashboard();
        h.Answer("snake-get-leaderboard", "{\"status\": false}");
        h.Run("open snkLeaderboardPanel");
        Assert.Single(h.Obj("Snakeleaderboard").transform);
        Assert.Equal("snkLbRow", h.Obj("Snakeleaderboard/0").name);
        Assert.Equal("", h.Text("snkplayerrank"));
    }

    /// <summary>
    /// On the first row badge 6 is shown and badge 5 hidden. On the second, badges 4 and 6 are
    /// hidden and 5 shown. Axis labels run 0 to 250, and Circle (3) sits at y 200, its plotted
    /// score.
    /// </summary>
    [Fact]
    public void HistoryShowsARowPerContestAndTheGraph()
    {
        using var h = AtSnakeDashboard();
        h.Run("open snkStatistics");
        Assert.Equal("Ash", h.Text("snkplayernickname"));
        Assert.Equal(2, h.Obj("SnakeHistory").transform.childCount);
        Assert.Equal("Noon Cup", h.Text("SnakeHistory/0/1"));
        Assert.Equal("2025-06-01 12:00", h.Text("SnakeHistory/0/2"));
        Assert.Equal("Score : 240", h.Text("SnakeHistory/0/3"));
        Assert.NotNull(h.Sprite("SnakeHistory/0/4"));
        Assert.NotNull(h.Sprite("SnakeHistory/0/0/0/0"));
        Assert.True(h.Active("SnakeHistory/0/6") && !h.Active("SnakeHistory/0/5"));
        Assert.False(h.Active("SnakeHistory/1/4"));
        Assert.True(h.Active("SnakeHistory/1/5") && !h.Active("SnakeHistory/1/6"));
        Assert.False(h.Active("snkHistoryLoader"));

        Assert.Equal("01 Jun", h.Text("Text Date(1)"));
        Assert.Equal("06 Jun", h.Text("Text Date(6)"));
        Assert.Equal("0", h.Text("Text Score(1)"));
        Assert.Equal("250", h.Text("Text Score(6)"));
        Assert.Equal(200f, h.Obj("Circle (3)").transform.position.y);
        // Waits a frame before measuring the line under Circle (1). Its width must equal the
        // distance to Circle (2) within three decimals.
        h.Run("wait 0.02");
        var first = (RectTransform)h.Obj("Circle (1)").transform;
        var second = (RectTransform)h.Obj("Circle (2)").transform;
        var line = (RectTransform)first.GetChild(0);
        Assert.Equal((second.anchoredPosition - first.anchoredPosition).magnitude, line.sizeDelta.x, 3);
    }

    /// <summary>
    /// A false graph answer must not stop the history rows from filling or leave the loader
    /// showing.
    /// </summary>
    [Fact]
    public void AFailedGraphStillShowsTheHistoryAndHidesTheLoader()
    {
        using var h = AtSnakeDashboard();
        h.Answer("graph", "{\"status\": false}");
        h.Run("open snkStatistics");
        Assert.Equal(2, h.Obj("SnakeHistory").transform.childCount);
        Assert.False(h.Active("snkHistoryLoader"));
    }

    /// <summary>
    /// Block 0 is the open market, checked by AssertOpenBlock. Block 1 is closed: it hides the
    /// waiting mark and holds a header plus two ranker rows, the second giving name, score and
    /// prize. The from date defaults to six days before today, a seven-day span that includes
    /// today.
    /// </summary>
    [Fact]
    public void PastResultsShowABlockPerMarketWithWaitingMarkOrRankers()
    {
        using var h = AtSnakeDashboard();
        h.Run("open snkClosemrkthistry");
        Assert.Equal(2, h.Obj("SnakeResultList").transform.childCount);
        AssertOpenBlock(h, "SnakeResultList/0");
        Assert.Equal("Snake Noon Cup", h.Text("SnakeResultList/1/0/1"));
        Assert.False(h.Active("SnakeResultList/1/0/4"));
        Assert.Equal(3, h.Obj("SnakeResultList/1").transform.childCount);
        Assert.Equal("Ash", h.Text("SnakeResultList/1/2/1"));
        Assert.Equal("180", h.Text("SnakeResultList/1/2/2"));
        Assert.Equal("250", h.Text("SnakeResultList/1/2/3"));
        Assert.NotNull(h.Sprite("SnakeResultList/1/2/0"));
        Assert.Equal(System.DateTime.Now.Date.AddDays(-6).ToString("yyyy-MM-dd"), h.Text("fromDt"));
    }

    /// <summary>
    /// The first load fails because the answer file is removed. The answer is then queued and the
    /// list reloaded, and the open block must still build, which needs the template kept through
    /// the failure. The loader must also end up hidden.
    /// </summary>
    [Fact]
    public void AFailedLoadKeepsTheTemplateForTheNextLoad()
    {
        using var h = AtSnakeDashboard();
        var answer = File.ReadAllText(h.DataFolder + "/restapi/api/v1/snake-past-result.json");
        File.Delete(h.DataFolder + "/restapi/api/v1/snake-past-result.json");
        h.Run("open snkClosemrkthistry");
        h.Answer("snake-past-result", answer);
        h.Run("call SnakeResultList SnkResultlist");
        Assert.False(h.Active("snkResultLoader"));
        AssertOpenBlock(h, "SnakeResultList/0");
    }

    /// <summary>
    /// Checks an open market's block: a header with name, time and count, a visible waiting mark at
    /// /0/4 and an image. It must then contain exactly one cloned Winnerslist row, with empty text
    /// and its image child hidden.
    /// </summary>
    static void AssertOpenBlock(Harness h, string block)
    {
        Assert.Equal("Snake Evening Grand", h.Text(block + "/0/1"));
        Assert.Equal("2025-06-05 18:30:00", h.Text(block + "/0/2"));
        Assert.Equal("50", h.Text(block + "/0/3"));
        Assert.True(h.Active(block + "/0/4"));
        Assert.NotNull(h.Sprite(block + "/0/0"));
        Assert.Equal(2, h.Obj(block).transform.childCount);
        Assert.Equal("Winnerslist(Clone)", h.Obj(block + "/1").name);
        Assert.Equal("", h.Text(block + "/1/1"));
        Assert.False(h.Active(block + "/1/0"));
    }

    /// <summary>
    /// t1 is set first, so each case switches away from it. t1, t2 and t3 give the play values
    /// played, notplayed and empty. The dates and play option must appear in that order in the last
    /// request's query, and the apply button must be usable again after the blocks fill.
    /// </summary>
    [Theory]
    [InlineData("t1", "2025-06-01", "2025-06-08", "played")]
    [InlineData("t2", "2025-06-03", "2025-06-05", "notplayed")]
    [InlineData("t3", "2025-06-05", "2025-06-05", "")]
    public void AFilterSendsItsOptionAndDatesAndFillsTheBlocks(string toggle, string from, string to, string play)
    {
        using var h = AtSnakeDashboard();
        h.Run("open snkClosemrkthistry", "set t1 true", "set " + toggle + " true",
            "set fromDt " + from, "set ToDate " + to, "click buttonapplyfilter");
        var query = h.Requests("snake-past-result").Last().Query;
        Assert.Contains("from_date=" + from + "&to_date=" + to + "&play=" + play, query);
        Assert.Equal(2, h.Obj("SnakeResultList").transform.childCount);
        AssertOpenBlock(h, "SnakeResultList/0");
        Assert.Equal("Ravi", h.Text("SnakeResultList/1/1/1"));
        Assert.True(h.Obj("buttonapplyfilter").GetComponent<Button>().interactable);
    }

    /// <summary>
    /// Each case breaks one rule: from after to, a span of eight days where seven is the limit, or
    /// an empty from date. The toast appears, the only request is the one made on opening, and the
    /// list shows just its template tab.
    /// </summary>
    [Theory]
    [InlineData("2025-06-10", "2025-06-01", "From date is greater than To date")]
    [InlineData("2025-06-01", "2025-06-09", "Date's Selected Are Grater Than Seven Days")]
    [InlineData("", "2025-06-01", "Please Select Date First")]
    public void ABadDateRangeToastsAndSendsNothing(string from, string to, string toast)
    {
        using var h = AtSnakeDashboard();
        h.Run("open snkClosemrkthistry", "set fromDt " + from, "set ToDate " + to, "click buttonapplyfilter");
        Assert.Equal(toast, h.Toasts.Last());
        Assert.Single(h.Requests("snake-past-result"));
        Assert.Equal("Snk_Result_history_tab", h.Obj("SnakeResultList/0").name);
        Assert.Single(h.Obj("SnakeResultList").transform);
    }

    /// <summary>
    /// Starting shows Boot and then Portal; afterwards no object named Boot remains and Canvas is
    /// active.
    /// </summary>
    [Fact]
    public void BootLoadsThePortal()
    {
        using var h = new Harness();
        h.Start();
        Assert.Equal(new[] { "[scene] Boot", "[scene] Portal" }, h.Output.Where(l => l.StartsWith("[scene]")));
        Assert.DoesNotContain(EngineHost.AllGameObjects(), g => g.name == "Boot");
        Assert.True(h.Active("Canvas"));
    }

    /// <summary>
    /// The offline notification text is matched exactly, including its spelling and double space.
    /// </summary>
    [Fact]
    public void TheOfflineNotificationIsSentOnItsChannel()
    {
        using var h = new Harness();
        h.Start();
        h.Run("call Androidnotifisms NotificationShowonScreen");
        Assert.Equal(new[] { "[notification] you'r Offline!:  Please Come in Network to Update Score" },
            h.Output.Where(l => l.StartsWith("[notification]")));
    }

    /// <summary>
    /// Calling button_touch on Button_animation must play the clip named in the output line.
    /// </summary>
    [Fact]
    public void ThePopUpButtonPlaysItsClip()
    {
        using var h = AtSnakeDashboard();
        h.Run("open snkIntroNConfirmation", "call Button_animation button_touch");
        Assert.Contains("[animation] Button_animation: POP UP Button Animation", h.Output);
    }

    /// <summary>
    /// Rotation is tied to frames rather than wall time. The expected turn is 200 × 0.02 = 4
    /// degrees per frame, so for example 25 frames give 100 degrees, checked to two decimals.
    /// </summary>
    [Fact]
    public void TheLoaderTurnsWhileShown()
    {
        using var h = new Harness();
        h.Start();
        h.Run("open Loader");
        float before = h.Obj("Loader").transform.eulerAngles.z;
        int frame = Time.frameCount;
        h.Run("wait 0.5");
        Assert.Equal(200f * 0.02f * (Time.frameCount - frame), h.Obj("Loader").transform.eulerAngles.z - before, 2);
    }

    /// <summary>
    /// Both dashboards fill on opening. Over 15 steps of 0.02 s, card 1's icon must show every
    /// frame in its list and no other sprite, and no frame may be null or named with "icon".
    /// </summary>
    [Theory]
    [InlineData("Snakedashboard", "SnakeMarketList/1/0")]
    [InlineData("Scrabbledashboard", "ScrbMarketList/1/0")]
    public void TheCardIconCyclesItsThreeFrames(string dashboard, string icon)
    {
        using var h = new Harness();
        PlayerPrefs.SetString("gotoSnkMlist", "Mylist");
        PlayerPrefs.SetString("gotoScrMlist", "Mylist");
        h.StartAtMainPage();
        h.Run("open " + dashboard);
        var frames = h.Obj(icon).GetComponent<AnimationimgGIF>().animatedimages;
        Assert.DoesNotContain(frames, f => f == null || f.name.Contains("icon"));
        var shown = Enumerable.Range(0, 15).Select(_ => { h.Run("wait 0.02"); return h.Sprite(icon); }).ToList();
        Assert.Equal(frames.ToHashSet(), shown.ToHashSet());
    }

    /// <summary>
    /// Replacing every "is_banner": "No" with "Yes" makes all three markets banners, in list order.
    /// </summary>
    static Harness AtScrabbleDashboardWithThreeBanners()
    {
        var h = new Harness();
        var markets = File.ReadAllText(h.DataFolder + "/restapi/api/v1/scrb-open-market-list.json");
        h.Answer("scrb-open-market-list", markets.Replace("\"is_banner\": \"No\"", "\"is_banner\": \"Yes\""));
        h.StartAtMainPage();
        h.Run("open Scrabbledashboard", "call ScrbMarketList Scrmrktupdatelist");
        return h;
    }

    /// <summary>
    /// Card 1 stores id 12, banner 0 stores 11, and banner 2, the market not yet open, is refused
    /// with its toast. Avatar buttons send their index plus one, so clicking 2 then 1 sends avatar
    /// ids 3 and 2.
    /// </summary>
    [Fact]
    public void TheScrabbleCardsBannersAndAvatarsEachPassTheirOwnValue()
    {
        using var h = AtScrabbleDashboardWithThreeBanners();
        h.Run("click ScrbMarketList/1");
        Assert.Equal("12", PlayerPrefs.GetString("active-scrabble-market-id"));
        h.Run("click BannerContent/0");
        Assert.Equal("11", PlayerPrefs.GetString("active-scrabble-market-id"));
        h.Run("click BannerContent/2");
        Assert.Equal("This market opens at 18:00", h.Toasts.Last());
        h.Run("open UserProfile", "click Avtardefaultlist/2", "click Avtardefaultlist/1");
        Assert.Equal(new[] { "3", "2" }, h.Requests("update-user-avatar").Select(r => r.Form["avatar_id"]));
    }

    /// <summary>
    /// With three banners the snap points are 0, 0.5 and 1. A scrollbar released at 0.62 settles at
    /// the nearest point, 0.5. That enlarges the middle banner to 1.2 and shrinks the first to 0.8.
    /// </summary>
    [Fact]
    public void TheBannerStripSnapsToTheNearestBannerAndEnlargesIt()
    {
        using var h = AtScrabbleDashboardWithThreeBanners();
        Assert.Equal(3, h.Obj("BannerContent").transform.childCount);
        h.Run("hold Mouse0", "set scrbScrollbar 0.62", "wait 0.02", "release Mouse0", "wait 2");
        Assert.Equal(0.5f, h.Obj("scrbScrollbar").GetComponent<Scrollbar>().value, 2);
        Assert.Equal(1.2f, h.Obj("BannerContent/1").transform.localScale.x, 2);
        Assert.Equal(0.8f, h.Obj("BannerContent/0").transform.localScale.x, 2);
    }
}
