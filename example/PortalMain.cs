/*
 * Builds the main page and the two profile panels inside shared panels, and ties the mainpage,
 * GetUserProfile and Dobselector components to the objects they drive. Dobselector reaches across
 * panels: it gets the picture and the GetUserProfile made for PanelProfileDetail. Wire adds the
 * bank form objects, which PortalWallet builds after this part, and texts made by PortalLogin.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main page (mainpage with its required-field popup, side menu and unread count) and the
/// profile panels: PanelProfileDetail (GetUserProfile, the picture with camera and gallery) and
/// UserProfile (avatar list, date of birth picker).
/// </summary>
public static class PortalMain
{
    public static void Build()
    {
        var main = Ui.Get("mainpage");
        var mp = Ui.Add<mainpage>(main);
        var menuButton = Ui.Button("SideMenuPanel", main);
        // The side menu script sits on the menu button and gets the SideMenu object as its panel.
        var side = Ui.Add<SideMenuPanel>(menuButton.gameObject);
        var sideMenu = Ui.Obj("SideMenu", main, false);
        var anim = Ui.Add<Animation>(sideMenu);
        // An empty clip registered under the name SideMenuSlideIn gives the Animation a clip of
        // that name.
        anim.AddClip(new AnimationClip(), "SideMenuSlideIn");
        Ui.Set(side, "panel", sideMenu);
        menuButton.onClick.AddListener(mp.SidePanelAnim);
        Ui.Button("ButtonLogout", sideMenu).onClick.AddListener(mp.UserLogout);
        Ui.Tmp("msg_count", main);
        Ui.Obj("mainLoader", main, false);
        var popup = Ui.Obj("fieldpopup", main, false);
        Ui.Tmp("headerfield", popup);
        Ui.Tmp("subheaderfield", popup);
        Ui.TmpInput("popinput", popup);
        Ui.Button("ButtonUpdatprofile", popup).onClick.AddListener(mp.UpdateRequiredField);
        Ui.Button("ButtonAppUpdate", popup, false).onClick.AddListener(mp.btnUpdateApp);
        Ui.Set(mp, "SideMenuPanel", side);
        Ui.Set(mp, "Loader", Ui.Get("mainLoader"));
        // mainpage's own object serves as its ralraviapanel.
        Ui.Set(mp, "ralraviapanel", main);
        Ui.SetObjects(mp, "fieldpopup", "ButtonUpdatprofile", "ButtonAppUpdate");
        Ui.SetComponents(mp, "headerfield", "subheaderfield", "popinput", "msg_count");

        var detail = Ui.Get("PanelProfileDetail");
        var gup = Ui.Add<GetUserProfile>(detail);
        foreach (var f in new[] { "pname", "pplayernickname", "pplayerdob", "pplayermobile", "pplayeremail", "pplayercity" })
            Ui.Tmp(f, detail);
        var pic = Ui.Image("defaultuseravtarimg", detail);
        pic.sprite = Ui.Sprite("defaultavatar");
        // The camera and gallery scripts share this one avatar image, which also becomes
        // Dobselector's profilepic below.
        Ui.Set(Ui.Add<cameraphoto>(pic.gameObject), "image", pic);
        Ui.Set(Ui.Add<takephotogalary>(pic.gameObject), "image", pic);
        Ui.Set(gup, "Loader", Ui.Obj("profileLoader", detail, false));
        Ui.SetComponents(gup, "pname", "pplayernickname", "pplayerdob", "pplayermobile", "pplayeremail", "pplayercity", "defaultuseravtarimg");

        var editor = Ui.Get("UserProfile");
        var avatars = Ui.Add<Avtardefaultlist>("Avtardefaultlist", editor);
        Ui.Button("avatarTemplate", avatars.gameObject).GetComponent<Image>().sprite = Ui.Sprite("avatar");
        // The avatar list starts empty; the template button carries the avatar sprite.
        Ui.Set(avatars, "MasterAvatarList", new List<Avtardefaultlist.AvatarList>());

        // One object carries the InputField, TextMeshPro and Dobselector together.
        var dobGo = Ui.Obj("Dobselector", editor);
        Ui.Add<InputField>(dobGo);
        Ui.Add<TextMeshPro>(dobGo);
        var dob = Ui.Add<Dobselector>(dobGo);
        var picker = Ui.Add<DatePickerControl>("datepicker", editor, false);
        Ui.Obj("dobplaceholder", editor);
        Ui.Obj("text", editor, false);
        Ui.Obj("datenew", editor);
        Ui.Obj("dropdown", editor, false);
        Ui.Tmp("usertext", editor);
        Ui.Text("autoselected", editor);
        Ui.Tmp("newuserdate", editor);
        Ui.SetObjects(dob, "datepicker", "dobplaceholder", "text", "datenew", "dropdown");
        Ui.SetComponents(dob, "usertext", "autoselected", "newuserdate");
        Ui.Set(dob, "control", picker);
        Ui.Set(dob, "profilepic", pic);
        Ui.Set(dob, "mySprite", Ui.Sprite("avatarDefault"));
        // The profile reader of the other panel, made earlier in this method.
        Ui.Set(dob, "UserPro", gup);
    }

    public static void Wire()
    {
        // Runs after every Build: Bankdetails, emailss, amountss and ButtonSaveDetail come from
        // PortalWallet.Build, which runs after PortalMain.Build.
        var mp = Ui.Get("mainpage").GetComponent<mainpage>();
        Ui.Set(mp, "BankDetails", Ui.Get("Bankdetails"));
        Ui.SetObjects(mp, "emailss", "amountss", "ButtonSaveDetail");
        // Balance and nickname texts from PortalLogin.Build, read as TextMeshProUGUI components.
        Ui.Set(mp, "WalletAmount", Ui.Get("walletbalancebtn").GetComponent<TextMeshProUGUI>());
        Ui.Set(mp, "playernickname", Ui.Get("Nickname").GetComponent<TextMeshProUGUI>());
    }
}
