/*
 * Fills the shared Scrabble panels: a banner strip driven by a scrollbar, a market card template
 * with an animated icon, the confirmation and loading page, then the leaderboard and statistics
 * panels, each built by its own method. Each script gets its template rows, its target texts and
 * empty data lists. Wire adds the login form, the login loader and mainpage, which come from other
 * parts.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Scrabble part of the Portal scene: the dashboard's banner strip and market list, the
/// confirmation, the loading page and scene control, the leaderboard screen (Closemrkthistry),
/// and the statistics panel with awards, history and its graph.
/// </summary>
public static class PortalScrabble
{
    public static void Build()
    {
        var canvas = Ui.Get("Canvas");
        var dash = Ui.Get("Scrabbledashboard");

        var banners = Ui.Obj("BannerContent", dash);
        Ui.Button("bannerTemplate", banners);
        var bar = Ui.Add<Scrollbar>("scrbScrollbar", dash);
        // Swipecontrller gets the scrollbar's GameObject, not the Scrollbar component.
        Ui.Set(Ui.Add<Swipecontrller>(banners), "Scrollbar", bar.gameObject);

        var list = Ui.Obj("ScrbMarketList", dash);
        var card = Ui.Button("buttonTemplate", list).gameObject;
        // The card template is tagged scrmarketbtn, and a clone of it keeps that tag.
        card.tag = "scrmarketbtn";
        var icon = Ui.Image("mcIcon", card);
        var gif = Ui.Add<AnimationimgGIF>(icon.gameObject);
        // Three sprites for the icon's animation, and the Image they are shown in.
        Ui.Set(gif, "animatedimages", new[] { Ui.Sprite("icon1"), Ui.Sprite("icon2"), Ui.Sprite("icon3") });
        Ui.Set(gif, "animateImageObj", icon);
        foreach (var n in new[] { "mcDateTime", "mcPlayTime", "mcFee", "mcName", "mcWin", "mcTarget" }) Ui.Tmp(n, card);
        // Only the play label gets fixed text here.
        Ui.Tmp("mcPlay", card, "Play");
        Ui.Image("mcFeeIcon", card).sprite = Ui.Sprite("rupee");
        Ui.Image("mcWinIcon", card).sprite = Ui.Sprite("trophy");
        var sml = Ui.Add<ScrbMarketList>(list);

        var confirm = Ui.Get("IntroNConfirmation");
        Ui.Tmp("intromsg", confirm);
        Ui.Button("ConfirmPlay", confirm).onClick.AddListener(sml.Confirmtoplay);
        // Cancel just hides the confirmation; only ConfirmPlay reaches the market list.
        Ui.Button("CancelPlay", confirm).onClick.AddListener(() => confirm.SetActive(false));
        Ui.Tmp("loadingText", Ui.Obj("Loadingpage", canvas, false), "Loading...");
        Ui.Add<ChangeSceneWithButton>("SceneControl", canvas);

        // All three data lists start empty.
        Ui.Set(sml, "ScrbLeaderBoardList", new List<ScrbMarketList.SMLeaderBoard>());
        Ui.Set(sml, "ScrbMarketlist", new List<ScrbMarketList.SMarkets>());
        Ui.Set(sml, "ScrbBannerslist", new List<ScrbMarketList.ScrbBanners>());
        Ui.Set(sml, "ScrabbleMarketpanel", dash);
        // The buttonTemplate found here is this card, since the Snake card with the same name is
        // built after this part.
        Ui.SetObjects(sml, "IntroNConfirmation", "Wallet", "Loadingpage", "SceneControl", "BannerContent", "buttonTemplate");
        Ui.SetComponents(sml, "intromsg");

        // Closemrkthistry and StatisticsScrabble are shared panels, so they exist before this
        // runs.
        BuildLeaderboard(Ui.Get("Closemrkthistry"));
        BuildStatistics(Ui.Get("StatisticsScrabble"));
    }

    static void BuildLeaderboard(GameObject panel)
    {
        Ui.Image("scrbplayerimg", panel);
        Ui.Tmp("scrbplayername", panel);
        Ui.Tmp("scrbplayerrank", panel);
        Ui.Tmp("scrbplayerscore", panel);
        var board = Ui.Obj("ScrabbleManager", panel);
        var row = Ui.Obj("lbRow", board);
        // The row picture sits inside lbMask inside lbFrame; the row also holds a name, a score
        // and a rank image.
        Ui.Image("lbPic", Ui.Obj("lbMask", Ui.Obj("lbFrame", row)));
        Ui.Tmp("lbName", row);
        Ui.Tmp("lbScore", row);
        Ui.Image("lbRank", row);
        var sm = Ui.Add<ScrabbleManager>(board);
        // The player's own entry is read back by name from the texts made above, as
        // TextMeshProUGUI.
        Ui.Set(sm, "playername", Ui.Get("scrbplayername").GetComponent<TextMeshProUGUI>());
        Ui.Set(sm, "playerscore", Ui.Get("scrbplayerscore").GetComponent<TextMeshProUGUI>());
        Ui.Set(sm, "playerrank", Ui.Get("scrbplayerrank").GetComponent<TextMeshProUGUI>());
        Ui.Set(sm, "playerimg", Ui.Get("scrbplayerimg").GetComponent<Image>());
        Ui.Set(sm, "ScrbLeaderBoardList", new List<ScrabbleManager.SMLeaderBoard>());
    }

    static void BuildStatistics(GameObject panel)
    {
        var award = Ui.Obj("ScrbAwardList", panel);
        // The award row template sits under ScrbAwardList with an icon and four texts.
        var arow = Ui.Obj("awRow", award, false);
        Ui.Image("awIcon", arow);
        foreach (var n in new[] { "awName", "awDate", "awScore", "awWin" }) Ui.Tmp(n, arow);
        var al = Ui.Add<ScrbAwardList>(award);
        // Ui.Tmp returns the new text, so each summary text is made and assigned in one step.
        Ui.Set(al, "played_count", Ui.Tmp("played_count", panel));
        Ui.Set(al, "winning_count", Ui.Tmp("winning_count", panel));
        Ui.Set(al, "playernickname", Ui.Tmp("awardplayernickname", panel));
        Ui.Set(al, "playerpic", Ui.Image("awardplayerpic", panel));
        Ui.Set(al, "Loader", Ui.Obj("awardLoader", panel, false));
        Ui.Set(al, "ScrbMarketAward", new List<ScrbAwardList.SMAward>());

        var hist = Ui.Obj("ScrbHistory", panel);
        var hrow = Ui.Obj("hsRow", hist, false);
        Ui.Image("hsIcon", Ui.Obj("hsMask", Ui.Obj("hsFrame", hrow)));
        foreach (var n in new[] { "hsName", "hsDate", "hsScore" }) Ui.Tmp(n, hrow);
        Ui.Image("hsRank", hrow);
        // Open and Closed badges, each an image holding a text, both made with false like the row.
        Ui.Tmp("hsOpen", Ui.Image("hsOpenBadge", hrow, false).gameObject, "Open");
        Ui.Tmp("hsClosed", Ui.Image("hsClosedBadge", hrow, false).gameObject, "Closed");
        var sh = Ui.Add<ScrbHistory>(hist);
        Ui.Set(sh, "playernickname", Ui.Tmp("histplayernickname", panel));
        Ui.Set(sh, "playerpic", Ui.Image("histplayerpic", panel));
        Ui.Set(sh, "Loader", Ui.Obj("histLoader", panel, false));
        Ui.Set(sh, "ScrbMarketHistory", new List<ScrbHistory.SMHistory>());
        Ui.Set(sh, "ScrbGraph", new List<ScrbHistory.SMGraph>());

        // Ui.Graph gets the scrbLine object made under scrbLinePrefab.
        Ui.Graph("scrbGraph", panel, Ui.Image("scrbLine", Ui.Obj("scrbLinePrefab", panel, false)).gameObject);
    }

    public static void Wire()
    {
        // Runs after every Build; LoginForm and Loader come from PortalLogin.
        var sml = Ui.Get("ScrbMarketList").GetComponent<ScrbMarketList>();
        Ui.SetObjects(sml, "LoginForm", "Loader");
        Ui.Set(sml, "ralraviapanel", Ui.Get("mainpage"));
    }
}
