/*
 * Covers what happens after login: the required-field popup, the update prompt, main page refresh,
 * unread count, logout, side menu and the profile screens. Each test reaches the main page with
 * StartAtMainPage. Answers that the app reads during that start-up must be written before the
 * call. Refreshes read the answer file when they run, so a later Answer or File.Delete switches
 * the branch partway through a test; a deleted file makes that request fail.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Xunit;

/// <summary>The main page (required field, refresh, unread count, logout, side menu) and the profile.</summary>
public class MainTests
{
    /// <summary>
    /// Each row types a bad value and then a good one for the field the server asks for. The bad
    /// value is refused locally with no request. The good one is posted under the row's form key
    /// (nick_name for nickname), closes the popup and toasts the field name. The two email rows
    /// differ only in the ending, so .info is accepted as well as .com.
    /// </summary>
    [Theory]
    [InlineData("name", "Buddy, your name is special to us", "A", "Enter valid input field", "Asha", "name")]
    [InlineData("nickname", "Nicknames are special", "B", "Enter valid input field", "Ash", "nick_name")]
    [InlineData("email", "Let’s get in connect with email.", "asha@mail", "Enter valid email Id", "asha@mail.com", "email")]
    [InlineData("email", "Let’s get in connect with email.", "asha@mail", "Enter valid email Id", "asha@mail.info", "email")]
    public void RequiredFieldPopupChecksAndPostsTheInput(string field, string header, string bad, string warning, string good, string formField)
    {
        using var h = new Harness();
        h.Answer("required-user-profile-fields", "{\"status\": true, \"required_field\": \"" + field + "\"}");
        h.StartAtMainPage();
        Assert.True(h.Active("fieldpopup"));
        Assert.Equal(header, h.Text("headerfield"));
        h.Run("set popinput " + bad, "click ButtonUpdatprofile");
        Assert.Equal(warning, h.Toasts.Last());
        Assert.Empty(h.Requests("update-required-user-profile-fields"));
        h.Run("set popinput " + good, "click ButtonUpdatprofile");
        Assert.Equal(good, h.Requests("update-required-user-profile-fields").Single().Form[formField]);
        Assert.False(h.Active("fieldpopup"));
        Assert.Equal(field + " Updated", h.Toasts.Last());
    }

    /// <summary>
    /// required_field bank opens the bank form in place of the popup, with the email and amount
    /// parts hidden and the save button shown. activeSelf checks each object's own flag, not
    /// whether its parents are shown.
    /// </summary>
    [Fact]
    public void RequiredBankOpensTheBankFormInSaveMode()
    {
        using var h = new Harness();
        h.Answer("required-user-profile-fields", "{\"status\": true, \"required_field\": \"bank\"}");
        h.StartAtMainPage();
        Assert.True(h.Obj("Bankdetails").activeSelf);
        Assert.False(h.Obj("emailss").activeSelf);
        Assert.False(h.Obj("amountss").activeSelf);
        Assert.True(h.Obj("ButtonSaveDetail").activeSelf);
        Assert.False(h.Active("fieldpopup"));
    }

    /// <summary>
    /// The rows show that 2 and 2.0 both count as newer, while 1.0 does not. For null the answer
    /// file is deleted, so the request fails, and the main page must still finish loading with no
    /// prompt. The update button opens apk_path, which the host logs as a [url] line, and closes
    /// the popup.
    /// </summary>
    [Theory]
    [InlineData("2.0", true)]
    [InlineData("2", true)]
    [InlineData("1.0", false)]
    [InlineData(null, false)]
    public void NewerServerVersionOpensTheUpdatePrompt(string version, bool prompt)
    {
        using var h = new Harness();
        h.Answer("required-user-profile-fields", "{\"status\": false, \"appversion\": {\"version\": \"" + version + "\", \"apk_path\": \"https://staging.playzone.example/app/new.apk\"}}");
        // No version: the server answers an HTTP error (404), with no JSON.
        if (version == null) File.Delete(Path.Combine(h.DataFolder, "restapi/api/v1/required-user-profile-fields.json"));
        h.StartAtMainPage();
        Assert.False(h.Active("mainLoader"));
        Assert.Equal(prompt, h.Active("fieldpopup"));
        if (!prompt) return;
        Assert.Equal("Please Update your App", h.Text("headerfield"));
        Assert.True(h.Active("ButtonAppUpdate"));
        Assert.False(h.Active("ButtonUpdatprofile"));
        h.Run("click ButtonAppUpdate");
        Assert.Contains("[url] https://staging.playzone.example/app/new.apk", h.Output);
        Assert.False(h.Active("fieldpopup"));
    }

    /// <summary>
    /// The answer is replaced after start, so the refresh picks it up. Deleting the file then makes
    /// the next refresh fail, and the nickname shown before must stay.
    /// </summary>
    [Fact]
    public void MainPageRefreshShowsNicknameAndBalance()
    {
        using var h = new Harness();
        h.StartAtMainPage();
        h.Answer("get-user-profile", "{\"status\": true, \"data\": {\"nick_name\": \"Zed\", \"wallet_balance\": \"321.00\"}}");
        h.Run("call mainpage MainPageRefresh");
        Assert.Equal("Zed", h.Text("Nickname"));
        Assert.Equal("321.00", h.Text("walletbalancebtn"));
        Assert.False(h.Active("mainLoader"));
        File.Delete(Path.Combine(h.DataFolder, "restapi/api/v1/get-user-profile.json"));
        h.Run("call mainpage MainPageRefresh");
        Assert.Equal("Zed", h.Text("Nickname"));
    }

    /// <summary>
    /// The count is shown only when status is true. Status false shows 0 even though unread_count
    /// is 7.
    /// </summary>
    [Theory]
    [InlineData("{\"status\": true, \"unread_count\": \"7\"}", "7")]
    [InlineData("{\"status\": false, \"unread_count\": \"7\"}", "0")]
    public void UnreadCountShowsOnTheMainPage(string answer, string shown)
    {
        using var h = new Harness();
        h.Answer("users-inbox-count", answer);
        h.StartAtMainPage();
        Assert.Equal(shown, h.Text("msg_count"));
    }

    /// <summary>
    /// Logout goes through the side menu and clears the token and the nickname. A second Start in
    /// the same run then boots like a new user with no token.
    /// </summary>
    [Fact]
    public void LogoutEmptiesPrefsAndTheNextStartShowsThePhoneLogin()
    {
        using var h = new Harness();
        h.StartAtMainPage();
        Assert.NotEqual("", PlayerPrefs.GetString("nickname"));
        h.Run("click SideMenuPanel", "click ButtonLogout");
        Assert.Equal("", PlayerPrefs.GetString("bearertoken"));
        Assert.Equal("", PlayerPrefs.GetString("nickname"));
        h.Start();
        Assert.True(h.Active("MobileInput"));
        Assert.False(h.Active("mainpage"));
    }

    /// <summary>
    /// The side menu is hidden until clicked. Its slide-in animation is checked through the host's
    /// [animation] output line.
    /// </summary>
    [Fact]
    public void SideMenuShowsAndPlaysItsAnimation()
    {
        using var h = new Harness();
        h.StartAtMainPage();
        Assert.False(h.Active("SideMenu"));
        h.Run("click SideMenuPanel");
        Assert.True(h.Active("SideMenu"));
        Assert.Contains(h.Output, l => l.StartsWith("[animation]") && l.Contains("SideMenuSlideIn"));
    }

    /// <summary>
    /// The six fields appear in this order. The picture from player_pic, 4 pixels wide, replaces
    /// the default avatar. A refresh that fails (file deleted) keeps the old name. A partial answer
    /// with only name and city updates those two fields.
    /// </summary>
    [Fact]
    public void ProfileShowsTheSixFieldsAndThePicture()
    {
        using var h = new Harness();
        h.StartAtMainPage();
        h.Run("open PanelProfileDetail");
        Assert.Equal(new[] { "Asha Rao", "Ash", "1995-04-12", "9876543210", "asha@mail.example", "Pune" },
            new[] { "pname", "pplayernickname", "pplayerdob", "pplayermobile", "pplayeremail", "pplayercity" }.Select(h.Text));
        var sprite = h.Obj("defaultuseravtarimg").GetComponent<Image>().sprite;
        Assert.NotEqual("defaultavatar", sprite.name);
        Assert.Equal(4, sprite.texture.width);
        Assert.False(h.Active("profileLoader"));
        File.Delete(Path.Combine(h.DataFolder, "restapi/api/v1/get-user-profile.json"));
        h.Run("call PanelProfileDetail refreshstart");
        Assert.Equal("Asha Rao", h.Text("pname"));
        h.Answer("get-user-profile", "{\"status\": true, \"data\": {\"name\": \"Ravi K\", \"city_name\": \"Goa\"}}");
        h.Run("call PanelProfileDetail refreshstart");
        Assert.Equal("Ravi K", h.Text("pname"));
        Assert.Equal("Goa", h.Text("pplayercity"));
        Assert.False(h.Active("profileLoader"));
    }

    /// <summary>
    /// Three avatars give three child buttons. Clicking index 1 posts avatar_id 2 and index 2 posts
    /// 3, so in this answer each id is one above its index. A status false answer toasts the
    /// failure.
    /// </summary>
    [Fact]
    public void AvatarListMakesAButtonPerAvatarAndPostsTheClickedId()
    {
        using var h = new Harness();
        h.StartAtMainPage();
        h.Run("open UserProfile");
        var list = h.Obj("Avtardefaultlist").transform;
        Assert.Equal(3, list.childCount);
        Assert.All(Enumerable.Range(0, 3), i => Assert.NotEqual("avatar", list.GetChild(i).GetComponent<Image>().sprite.name));
        h.Run("click Avtardefaultlist/1");
        Assert.Equal("2", h.Requests("update-user-avatar").Single().Form["avatar_id"]);
        Assert.Equal("Avatar set successfully.", h.Toasts.Last());
        h.Answer("update-user-avatar", "{\"status\": false}");
        h.Run("click Avtardefaultlist/2");
        Assert.Equal("3", h.Requests("update-user-avatar").Last().Form["avatar_id"]);
        Assert.Equal("Please update valid field.", h.Toasts.Last());
    }

    /// <summary>
    /// The environment variable points the camera or gallery at a 1024x600 PNG. It is shown at
    /// 512x300, half on each side, and uploaded as the image field with type image/jpeg. Its data
    /// starts with FF D8, the JPEG start-of-image marker.
    /// </summary>
    [Theory]
    [InlineData("NATIVE_CAMERA_PICTURE", "OpenCameraToTakePhoto")]
    [InlineData("NATIVE_GALLERY_PICTURE", "Takepicture")]
    public void PhotoShowsScaledAndUploadsAsJpg(string device, string method)
    {
        using var h = new Harness();
        var file = Path.Combine(h.DataFolder, "photo.png");
        File.WriteAllBytes(file, new Texture2D(1024, 600).EncodeToPNG());
        Environment.SetEnvironmentVariable(device, file);
        h.StartAtMainPage();
        h.Run("call defaultuseravtarimg " + method);
        var texture = h.Obj("defaultuseravtarimg").GetComponent<Image>().sprite.texture;
        Assert.Equal((512, 300), (texture.width, texture.height));
        var request = h.Requests("/restapi/api/v1/test-user-profile-pic").Single();
        Assert.Equal(200, request.StatusCode);
        var upload = request.Files["image"];
        Assert.Equal("image/jpeg", upload.ContentType);
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, upload.Data.Take(2));
    }

    /// <summary>
    /// The harness clears the gallery variable, so the pick comes back empty. The default avatar
    /// stays and no profile-pic request is made.
    /// </summary>
    [Fact]
    public void CancelledGalleryPickChangesNothing()
    {
        using var h = new Harness();
        h.StartAtMainPage();
        h.Run("call defaultuseravtarimg Takepicture");
        Assert.Equal("defaultavatar", h.Obj("defaultuseravtarimg").GetComponent<Image>().sprite.name);
        Assert.Empty(h.Requests("profile-pic"));
    }

    /// <summary>
    /// 2001-03-05 is accepted, closes the picker and is read back unpadded as 2001-3-5. A date ten
    /// years ago toasts the 18+ warning. So does a date 18 years ago plus one day, one day short of
    /// 18: both keep the picker open. setdatedef then ChangeImage restore 2001-10-23 and the
    /// avatarDefault sprite.
    /// </summary>
    [Fact]
    public void DateOfBirthAcceptsOnly18PlusAndKeepsTheDate()
    {
        using var h = new Harness();
        h.StartAtMainPage();
        h.Run("open UserProfile", "call Dobselector opendateselecter");
        Assert.True(h.Active("datepicker"));
        Assert.True(h.Active("text"));
        Assert.False(h.Active("datenew"));
        Assert.False(h.Active("dropdown"));
        h.Run("set datepicker 2001-03-05", "call Dobselector Disablepanel");
        Assert.True(h.Active("dropdown"));
        Assert.False(h.Active("datepicker"));
        var dob = h.Obj("Dobselector").GetComponent<Dobselector>();
        Assert.Equal("2001-3-5", dob.getdobfrom());
        h.Run("set datepicker " + DateTime.Today.AddYears(-10).ToString("yyyy-MM-dd"), "call Dobselector Disablepanel");
        Assert.True(h.Active("datepicker"));
        Assert.False(h.Active("dropdown"));
        Assert.Equal("Not 18+ user Enter proper Date", h.Toasts.Last());
        h.Run("set datepicker " + DateTime.Today.AddYears(-18).AddDays(1).ToString("yyyy-MM-dd"), "call Dobselector Disablepanel");
        Assert.True(h.Active("datepicker"));
        Assert.False(h.Active("dropdown"));
        h.Run("call Dobselector setdatedef", "call Dobselector ChangeImage");
        Assert.Equal("2001-10-23", h.Obj("Dobselector").GetComponent<TextMeshPro>().text);
        Assert.Equal("avatarDefault", h.Obj("defaultuseravtarimg").GetComponent<Image>().sprite.name);
    }
}
