/*
 * Builds the Snake screens. These are the market with its card template, banners and confirmation;
 * a leaderboard panel; the history with its graph; and the past results with filter toggles. A
 * notification object is added as well. The graph line and the second results block go under a
 * snkPrefabs container on Canvas rather than in a panel. The market list is kept in a static field
 * so Wire can add mainpage, the confirmation panel, Wallet and the login objects once every part
 * is built.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Snake part of the Portal scene: the market cards and banners in Snakedashboard, the
/// confirmation, the leaderboard, the history with its graph, the past results, the offline
/// notification and the pop-up button animation.
/// </summary>
public static class PortalSnake
{
    /// <summary>
    /// Set by BuildMarket and read by Wire, so Build must run first.
    /// </summary>
    static SnakeMarketList market;

    public static void Build()
    {
        var canvas = Ui.Get("Canvas");
        var prefabs = Ui.Obj("snkPrefabs", canvas, false);
        BuildMarket(canvas);
        BuildLeaderboard(canvas);
        BuildHistory(prefabs);
        BuildResults(prefabs);
        Ui.Add<Androidnotifisms>("Androidnotifisms", canvas);
    }

    public static void Wire()
    {
        Ui.Set(market, "ralraviapanel", Ui.Get("mainpage"));
        // The field is named after the Scrabble panel, so the Snake panel is passed as an object.
        Ui.Set(market, "IntroNConfirmation", Ui.Get("snkIntroNConfirmation"));
        Ui.SetObjects(market, "Wallet", "Loader", "LoginForm");
    }

    static void BuildMarket(GameObject canvas)
    {
        var dash = Ui.Get("Snakedashboard");
        market = Ui.Add<SnakeMarketList>("SnakeMarketList", dash);
        // This card has the same name as the Scrabble card and is handed to the list directly by
        // the Ui.Set below.
        var card = Ui.Button("buttonTemplate", market.gameObject).gameObject;
        card.tag = "snkmarketbtn";
        var icon = Ui.Image("snkCardIcon", card);
        var gif = Ui.Add<AnimationimgGIF>(icon.gameObject);
        gif.animatedimages = new[] { Ui.Sprite("snkicon1"), Ui.Sprite("snkicon2"), Ui.Sprite("snkicon3") };
        gif.animateImageObj = icon;
        // Texts are named snkCard plus a suffix, e.g. snkCardFee; the three images follow the same
        // pattern.
        foreach (var n in new[] { "Date", "Time", "Fee", "Name", "Win", "Target" }) Ui.Tmp("snkCard" + n, card);
        foreach (var n in new[] { "Badge", "Trophy", "Coin" }) Ui.Image("snkCard" + n, card);
        var banners = Ui.Obj("SnkBannerContent", dash);
        Ui.Button("snkBanner", banners).GetComponent<Image>().sprite = Ui.Sprite("snkbanner");
        Ui.Set(market, "buttonTemplate", card);
        Ui.Set(market, "BannerContent", banners);
        Ui.Set(market, "SnkMarketpanel", dash);
        Ui.Set(market, "ScrabbleMarketpanel", dash);
        Ui.Set(market, "SnkLeaderBoardList", new List<SnakeMarketList.SMLeaderBoard>());
        Ui.Set(market, "SnkMarketlist", new List<SnakeMarketList.SMarkets>());
        Ui.Set(market, "SnkBannerslist", new List<SnakeMarketList.SnkBanners>());

        var confirm = Ui.Get("snkIntroNConfirmation");
        // Ui.Tmp returns the new text, so it is made inside the confirmation and assigned in one
        // step.
        Ui.Set(market, "intromsg", Ui.Tmp("snkintromsg", confirm));
        var play = Ui.Button("Button_animation", confirm);
        // Registers an empty clip named POP UP Button Animation on the play button's Animation.
        Ui.Add<Animation>(play.gameObject).AddClip(new AnimationClip(), "POP UP Button Animation");
        // Listeners run in the order they were added: the button animation first, then
        // Confirmtoplay.
        play.onClick.AddListener(Ui.Add<Button_animation>(play.gameObject).button_touch);
        play.onClick.AddListener(market.Confirmtoplay);
        Ui.Set(market, "Loadingpage", Ui.Obj("snkLoadingpage", canvas, false));
    }

    static void BuildLeaderboard(GameObject canvas)
    {
        var panel = Ui.Obj("snkLeaderboardPanel", canvas, false);
        var board = Ui.Add<Snakeleaderboard>("Snakeleaderboard", panel);
        var row = Ui.Obj("snkLbRow", board.gameObject);
        Ui.Image("snkLbPic", Ui.Obj("snkLbMask", Ui.Obj("snkLbFrame", row)));
        Ui.Tmp("snkLbName", row);
        Ui.Tmp("snkLbScore", row);
        Ui.Image("snkLbRank", row);
        // Player texts are named snk plus the field, e.g. playerrank becomes snkplayerrank.
        foreach (var f in new[] { "playername", "playerscore", "playerrank" }) Ui.Set(board, f, Ui.Tmp("snk" + f, panel));
        Ui.Set(board, "playerimg", Ui.Image("snkplayerimg", panel));
        Ui.Set(board, "SnkLeaderBoardList", new List<Snakeleaderboard.SMLeaderBoard>());
    }

    static void BuildHistory(GameObject prefabs)
    {
        var stats = Ui.Get("snkStatistics");
        var history = Ui.Add<SnakeHistory>("SnakeHistory", stats);
        // History row template with a masked icon, three texts, a rank image and hidden Open and
        // Closed labels.
        var row = Ui.Obj("snkHistoryRow", history.gameObject, false);
        Ui.Image("snkHistoryIcon", Ui.Obj("snkHistoryMask", Ui.Obj("snkHistoryFrame", row)));
        foreach (var n in new[] { "Name", "Date", "Score" }) Ui.Tmp("snkHistory" + n, row);
        Ui.Image("snkHistoryRank", row);
        Ui.Tmp("snkHistoryOpen", row, "Open").gameObject.SetActive(false);
        Ui.Tmp("snkHistoryClosed", row, "Closed").gameObject.SetActive(false);
        Ui.Set(history, "playerpic", Ui.Image("snkplayerpic", stats));
        Ui.Set(history, "playernickname", Ui.Tmp("snkplayernickname", stats));
        Ui.Set(history, "Loader", Ui.Obj("snkHistoryLoader", stats, false));
        Ui.Set(history, "SnkMarketHistory", new List<SnakeHistory.SMHistory>());
        // SnakeHistory's graph field is named ScrbGraph but takes SnakeHistory.SMGraph entries.
        Ui.Set(history, "ScrbGraph", new List<SnakeHistory.SMGraph>());

        // The chart's line image lives in the prefabs container, not in snkStatistics.
        Ui.Graph("snkLineChart", stats, Ui.Image("snkLine", prefabs).gameObject);
    }

    static void BuildResults(GameObject prefabs)
    {
        var panel = Ui.Get("snkClosemrkthistry");
        var results = Ui.Add<SnakeResultList>("SnakeResultList", panel);
        // The first block stays under the results list. The second, Snkhistorytabnew, goes to the
        // prefabs container and is handed to the list as a field.
        ResultBlock("Snk_Result_history_tab", "snkResult", results.gameObject);
        Ui.Set(results, "Snkhistorytabnew", ResultBlock("Snkhistorytabnew", "snkNewResult", prefabs));
        var group = Ui.Obj("not_played", panel);
        var toggles = Ui.Add<ToggleGroup>(group);
        Ui.Set(results, "not_played", toggles);
        foreach (var t in new[] { "t1", "t2", "t3" })
        {
            var toggle = Ui.Toggle(t, group);
            // The toggles are joined to one ToggleGroup, so turning one on turns the others off.
            toggle.group = toggles;
            Ui.Set(results, t, toggle);
        }
        Ui.Set(results, "fromDt", Ui.Tmp("fromDt", panel));
        Ui.Set(results, "ToDate", Ui.Tmp("ToDate", panel));
        Ui.Button("buttonapplyfilter", panel).onClick.AddListener(results.filterApply);
        Ui.Button("btnup", panel);
        Ui.Button("btndown", panel);
        Ui.SetObjects(results, "buttonapplyfilter", "btnup", "btndown");
        Ui.Set(results, "Loader", Ui.Obj("snkResultLoader", panel, false));
        Ui.Set(results, "SnkMarketlist", new List<SnakeResultList.SClosedMarkets>());
    }

    /// <summary>
    /// Builds one results block and returns it. It has a head with an icon, name, date and fee
    /// texts and a hidden waiting text, and a Winnerslist row with a rank icon, player, score and a
    /// reward text holding a coin icon.
    /// </summary>
    static GameObject ResultBlock(string name, string prefix, GameObject parent)
    {
        var block = Ui.Obj(name, parent);
        // Both blocks get this tag, whatever name is passed.
        block.tag = "Snk_Result_history_tab";
        var head = Ui.Obj(prefix + "Head", block);
        Ui.Image(prefix + "Icon", head);
        // With prefix snkResult these become snkResultName, snkResultDate and snkResultFee.
        foreach (var n in new[] { "Name", "Date", "Fee" }) Ui.Tmp(prefix + n, head);
        Ui.Tmp(prefix + "Waiting", head, "Waiting for result").gameObject.SetActive(false);
        // Named Winnerslist in both blocks, without the prefix.
        var row = Ui.Obj("Winnerslist", block);
        Ui.Image(prefix + "RankIcon", row);
        Ui.Tmp(prefix + "Player", row);
        Ui.Tmp(prefix + "Score", row);
        Ui.Image(prefix + "CoinIcon", Ui.Tmp(prefix + "Reward", row).gameObject);
        return block;
    }
}
