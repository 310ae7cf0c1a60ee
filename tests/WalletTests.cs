/*
 * Drives the wallet and inbox screens end to end through a Harness that serves canned JSON
 * answers, runs scripted steps such as open, click, set and call, and records requests, toasts,
 * texts and which objects are active. Each test sets any answer it needs with Answer before the
 * step that sends that request, then checks the request's form or query and what the screen shows.
 * Most withdrawal tests start from AtWithdrawForm, which patches the winning balance before
 * startup. Every harness is disposed through using.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Wallet and inbox: bank details, withdrawal, add money, transactions and the three inboxes.</summary>
public class WalletTests
{
    /// <summary>
    /// Expected toast after an accepted withdrawal; it is a const because InlineData arguments must
    /// be compile-time constants.
    /// </summary>
    const string Under = "Amount is under process and it will be cradited in your A/c";

    /// <summary>
    /// Patches the saved verify-mpin answer before StartAtMainPage, so the startup request already
    /// gets the chosen balance, then opens the withdrawal form; the default "80.00" leaves the file
    /// unchanged.
    /// </summary>
    static Harness AtWithdrawForm(string winning = "80.00")
    {
        var h = new Harness();
        var mpin = File.ReadAllText(Path.Combine(h.DataFolder, "restapi", "api", "v1", "verify-mpin.json"));
        // Replace matches the value with its quotes, so only that JSON string changes, e.g.
        // "125.75" turns it into "\"125.75\"".
        h.Answer("verify-mpin", mpin.Replace("\"80.00\"", "\"" + winning + "\""));
        h.StartAtMainPage();
        h.Run("open Wallet", "click ButtonWithdrawMoney");
        return h;
    }

    [Fact]
    public void BankDetailsOpenInWithdrawalModeWithSavedDetails()
    {
        using var h = AtWithdrawForm("125.75");
        Assert.True(h.Active("withdrawdetails"));
        Assert.True(h.Active("ButtonWithdraw"));
        Assert.False(h.Active("ButtonSaveDetail"));
        Assert.True(h.Active("emailss") && h.Active("amountss"));
        Assert.Equal("asha@mail.example", h.Text("email"));
        // A balance of 125.75 shows as "125", so the amount field holds the balance floored to
        // whole units.
        Assert.Equal("125", h.Text("amount"));
        Assert.Equal("Asha Rao", h.Text("holdername"));
        Assert.Equal("123456789012", h.Text("acountnumber"));
        Assert.Equal("SBIN0001234", h.Text("ifsccode"));
        Assert.Equal("Bearer test-token", h.Requests("get-user-bank-details").Single().Authorization);
    }

    [Theory]
    [InlineData("{\"status\": true, \"message\": \"ok\"}", "Bank Details Sucessfully Updated", false)]
    [InlineData("{\"status\": false, \"message\": \"Invalid IFSC code\"}", "Invalid IFSC code", true)]
    public void SaveBankDetailsPostsTheFormAndTellsTheAnswer(string answer, string toast, bool stillOpen)
    {
        using var h = AtWithdrawForm();
        h.Answer("save-user-bank-details", answer);
        // Only the name and IFSC code are changed, so the account number sent must still be the
        // saved one.
        h.Run("set holdername Ravi Kumar", "set ifsccode HDFC0000001", "call Bankdetails Savebankdetail");
        var form = h.Requests("save-user-bank-details").Single().Form;
        Assert.Equal("Ravi Kumar", form["holder_name"]);
        Assert.Equal("123456789012", form["account_number"]);
        Assert.Equal("HDFC0000001", form["ifsc_code"]);
        Assert.Equal(toast, h.Toasts.Last());
        // A true status closes the form, while a false status keeps it open and toasts the
        // server's message.
        Assert.Equal(stillOpen, h.Active("withdrawdetails"));
    }

    [Theory]
    [InlineData("80", "can Withdrawl Amount=80")]
    [InlineData("81", "can not  Withdrawl Amount=81")]
    public void UserInputComparesTheAmountWithTheFlooredBalance(string amount, string logged)
    {
        // A balance of 80.90 floors to 80, so 80 is allowed and 81 is refused; the result is only
        // logged to standard error, which is captured here.
        using var h = AtWithdrawForm("80.90");
        var err = new StringWriter();
        var old = Console.Error;
        Console.SetError(err);
        try { h.Run("set amount " + amount, "call Bankdetails Getuserinput"); }
        finally { Console.SetError(old); }
        // Trim drops any '\r' left after splitting on '\n', along with spaces around the logged
        // text.
        Assert.Contains(logged, err.ToString().Split('\n').Select(l => l.Trim()));
    }

    [Theory]
    [InlineData("holdername", "", "Enter account holder name")]
    [InlineData("acountnumber", "", "Enter account number")]
    [InlineData("ifsccode", "", "Enter ifsc code")]
    [InlineData("email", "", "Enter email id")]
    [InlineData("email", "asha@mail", "Enter valid email Id")]
    [InlineData("amount", "", "Enter withdrowl amount")]
    [InlineData("amount", "81", "Withdrowl amount is to high")]
    public void WithdrawWithABadFieldToastsAndSendsNothing(string field, string value, string toast)
    {
        using var h = AtWithdrawForm();
        // A valid email is set first so only the field under test is bad; with the default balance
        // of 80, an amount of 81 is too high.
        h.Run("set email asha@mail.com", "set " + field + " " + value, "click ButtonWithdraw");
        Assert.Equal(toast, h.Toasts.Last());
        Assert.Empty(h.Requests("widthdraw-amount"));
        Assert.True(h.Active("withdrawdetails"));
    }

    [Theory]
    [InlineData("{\"status\": true, \"message\": \"ok\"}", Under, false)]
    [InlineData("{\"status\": false, \"message\": \"Limit reached\"}", "Limit reached", true)]
    public void WithdrawPostsTheRequestAndTellsTheAnswer(string answer, string toast, bool stillOpen)
    {
        using var h = AtWithdrawForm();
        h.Answer("widthdraw-amount", answer);
        // 50 is under the balance of 80, and every other field sent comes from the saved bank
        // details.
        h.Run("set amount 50", "click ButtonWithdraw");
        var form = h.Requests("widthdraw-amount").Single().Form;
        Assert.Equal("Asha Rao|123456789012|SBIN0001234|asha@mail.example|50",
            string.Join("|", form["holder_name"], form["account_number"], form["ifsc_code"], form["email"], form["withdrawal_amount"]));
        Assert.Equal(toast, h.Toasts.Last());
        Assert.Equal(stillOpen, h.Active("withdrawdetails"));
    }

    [Fact]
    public void AddMoneyOpensThePaymentAndClosesItOnSuccess()
    {
        using var h = new Harness();
        h.StartAtMainPage();
        // The preset button fills the payable amount with 500, which then travels in the payment
        // query.
        h.Run("open Wallet", "click ButtonAddMoney", "click addamount500");
        Assert.Equal("500", h.Text("payableamount"));
        h.Run("click ButtonPay");
        Assert.True(h.Active("RazorPayPaymentPanel"));
        Assert.Equal("amount=500&userid=42", h.Requests("/payment/pay").Single().Query);
        var view = h.Obj("WebViewObject").GetComponent<WebViewObject>();
        Assert.True(view.GetVisibility());
        // Loading the success URL stands for the gateway's redirect; RunUntilIdle lets the engine
        // handle it before the checks.
        view.LoadURL("https://staging.playzone.example/payment/success");
        EngineHost.RunUntilIdle();
        Assert.Single(h.Requests("/payment/success"));
        Assert.False(h.Active("RazorPayPaymentPanel"));
        Assert.False(view.GetVisibility());
        // After success the panel and web view are hidden and the amount field is emptied.
        Assert.Equal("", h.Text("payableamount"));
    }

    [Fact]
    public void AddMoneyWithoutAmountToastsAndOpensNothing()
    {
        using var h = new Harness();
        h.StartAtMainPage();
        h.Run("open Wallet", "click ButtonAddMoney", "click ButtonPay");
        Assert.Equal("Please Enter Amount", h.Toasts.Last());
        Assert.False(h.Active("RazorPayPaymentPanel"));
        Assert.Empty(h.Requests("/payment/pay"));
    }

    [Fact]
    public void TransactionsShowARowEach()
    {
        using var h = new Harness();
        h.StartAtMainPage();
        h.Run("open Wallet");
        Assert.Equal(2, h.Obj("Transaction").transform.childCount);
        // Children 0 to 2 of a row hold the date, the method and the amount.
        Assert.Equal(new[] { "2025-06-01 09:10:00", "UPI", "Rs 100.00" }, new[] { 0, 1, 2 }.Select(i => h.Text("Transaction/0/" + i)));
        Assert.Equal("Rs 20.00", h.Text("Transaction/1/2"));
        // Children 3 and 4 are switched per row: the first row shows only 4, the second shows only
        // 3.
        Assert.Equal(new[] { false, true, true, false },
            new[] { "0/3", "0/4", "1/3", "1/4" }.Select(p => h.Active("Transaction/" + p)));
    }

    [Fact]
    public void NoTransactionsLeaveNoRow()
    {
        using var h = new Harness();
        // An empty transaction list must build no rows at all.
        h.Answer("user-transaction-list", "{\"status\": true, \"data\": {\"transactions\": []}}");
        h.StartAtMainPage();
        h.Run("open Wallet");
        Assert.Equal(0, h.Obj("Transaction").transform.childCount);
    }

    [Theory]
    [InlineData("{\"status\": true, \"unread_count\": \"3\"}", "3")]
    [InlineData("{\"status\": false, \"message\": \"none\"}", "0")]
    public void PortalInboxListsMessagesMarksThemReadAndCounts(string count, string shown)
    {
        using var h = new Harness();
        h.StartAtMainPage();
        // Opening the portal inbox lists its messages and sends one status change marking them
        // read.
        h.Run("open Notification");
        Assert.Equal(2, h.Obj("RalraviaInbox").transform.childCount);
        Assert.Equal("Welcome to Ralravia!", h.Text("RalraviaInbox/0/0"));
        Assert.Equal("A new market opens at 10:00", h.Text("RalraviaInbox/1/0"));
        Assert.Single(h.Requests("change-inbox-msg-status"));
        // This count answer is set after the panel opens, so only the explicit count call below
        // receives it; a false status shows "0".
        h.Answer("users-inbox-count", count);
        h.Run("call RalraviaInbox ralraviainboxcount");
        Assert.Equal(shown, h.Text("inbox_msg_count"));
    }

    [Theory]
    [InlineData("scrinbox", "ScrbInbox", "scrb", "1", "{\"status\": true, \"unread_count\": \"3\"}", "3")]
    [InlineData("scrinbox", "ScrbInbox", "scrb", "1", "{\"status\": false}", "")]
    [InlineData("snkinbox", "SnakeInbox", "snk", "2", "{\"status\": true, \"unread_count\": \"3\"}", "3")]
    [InlineData("snkinbox", "SnakeInbox", "snk", "2", "{\"status\": false}", "")]
    public void GameInboxListsItsGameAndCounts(string panel, string list, string prefix, string game, string count, string shown)
    {
        using var h = new Harness();
        h.Answer("users-inbox-count", count);
        h.StartAtMainPage();
        // The count label is preset to "x" so an expected "" proves the label was overwritten; the
        // game id, 1 or 2, must reach both the list request and the status request.
        h.Run("set " + prefix + "_msg_count x", "open " + panel);
        Assert.Equal("game_id=" + game, h.Requests("users-inbox").Single().Query);
        Assert.Equal("game_id=" + game, h.Requests("change-inbox-msg-status").Single().Query);
        Assert.Equal(2, h.Obj(list).transform.childCount);
        Assert.Equal("Welcome to Ralravia!", h.Text(list + "/0/0"));
        Assert.Equal(shown, h.Text(prefix + "_msg_count"));
    }
}
