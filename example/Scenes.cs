using System;
using UnityEngine;

/// <summary>
/// The app's scenes, built in code and registered with the engine by name: Boot (the start-up
/// scene), Portal (every panel of the app) and scrabbleblackwhite (the Scrabble game's parts that
/// this project holds). The other game scenes come from bundles this project does not hold.
/// </summary>
public static class Scenes
{
    /// <summary>The Portal panels that more than one part of the app opens, made before the parts fill them.</summary>
    static readonly string[] SharedPanels =
    {
        "mainpage", "Scrabbledashboard", "Snakedashboard",
        "Closemrkthistry", "StatisticsScrabble", "Settings", "scrinbox", "IntroNConfirmation",
        "snkClosemrkthistry", "snkStatistics", "snkSettings", "snkinbox", "snkIntroNConfirmation",
        "Wallet", "Addbalance", "RazorPayPaymentPanel", "withdrawdetails",
        "UserProfileMenu", "PanelProfileDetail", "UserProfile",
        "Canvasvideodisplay", "RulesConditions", "Notification",
    };

    public static void Register()
    {
        EngineHost.RegisterScene("Boot", BuildBoot);
        EngineHost.RegisterScene("Portal", BuildPortal);
        EngineHost.RegisterScene("scrabbleblackwhite", ScrabbleGameScene.Build);
    }

    static void BuildBoot()
    {
        var boot = Ui.Obj("Boot", null, false);
        Ui.Set(Ui.Add<Startup>(boot), "sceneName", "Portal");
        Ui.Add<AssetbundleDownloader>("AssetbundleDownloader", null);
        boot.SetActive(true);
    }

    static void BuildPortal()
    {
        Ui.Named.Clear();
        var canvas = Ui.Obj("Canvas", null, false);
        foreach (var name in SharedPanels) Ui.Obj(name, canvas, false);
        var parts = new (Action build, Action wire)[]
        {
            (PortalLogin.Build, PortalLogin.Wire),
            (PortalMain.Build, PortalMain.Wire),
            (PortalWallet.Build, PortalWallet.Wire),
            (PortalScrabble.Build, PortalScrabble.Wire),
            (PortalSnake.Build, PortalSnake.Wire),
        };
        foreach (var part in parts) part.build();
        foreach (var part in parts) part.wire();
        canvas.SetActive(true);
    }
}
