/*
 * Builds the wallet screens in the shared panels: the bank form, the wallet buttons with the
 * transaction list, the add-money and payment panels around SampleWebView, and three inboxes made
 * by one helper. Every object Build uses is either made here or a shared panel, so Wire has
 * nothing to do.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Wallet and inbox panels of the Portal scene: the bank form (Bankdetails, holding the shared
/// withdrawdetails panel), add money and the payment panel (SampleWebView), the transaction list,
/// and the portal, Scrabble and Snake inboxes.
/// </summary>
public static class PortalWallet
{
    public static void Build()
    {
        var canvas = Ui.Get("Canvas");

        var bankGo = Ui.Obj("Bankdetails", canvas, false);
        var details = Ui.Get("withdrawdetails");
        // The shared withdrawdetails panel moves under Bankdetails, keeping its local transform
        // values, and is switched on, so the Bankdetails object's own active state decides whether
        // it shows.
        details.transform.SetParent(bankGo.transform, false);
        details.SetActive(true);
        var bank = Ui.Add<Bankdetails>(bankGo);
        Ui.TmpInput("holdername", details);
        Ui.TmpInput("acountnumber", details);
        Ui.TmpInput("ifsccode", details);
        Ui.TmpInput("email", Ui.Obj("emailss", details));
        Ui.TmpInput("amount", Ui.Obj("amountss", details));
        // The save and withdraw buttons call the Bankdetails script, which also gets both by name
        // below.
        Ui.Button("ButtonSaveDetail", details, false).onClick.AddListener(bank.Savebankdetail);
        Ui.Button("ButtonWithdraw", details, false).onClick.AddListener(bank.bankWithDrawal);
        Ui.Set(bank, "Loader", Ui.Obj("BankLoader", bankGo, false));
        Ui.Set(bank, "withdraw_details", details);
        Ui.SetObjects(bank, "ButtonWithdraw", "ButtonSaveDetail", "emailss", "amountss");
        Ui.SetComponents(bank, "holdername", "acountnumber", "ifsccode", "email", "amount");

        var wallet = Ui.Get("Wallet");
        var addbalance = Ui.Get("Addbalance");
        Ui.Button("ButtonAddMoney", wallet).onClick.AddListener(() => addbalance.SetActive(true));
        // Withdraw opens the bank panel and its details, then calls Getbankdetail.
        Ui.Button("ButtonWithdrawMoney", wallet).onClick.AddListener(() =>
        {
            bankGo.SetActive(true);
            details.SetActive(true);
            bank.Getbankdetail();
        });
        var transaction = Ui.Add<Transaction>("Transaction", wallet);
        // Row template for the transaction list, with its five texts.
        var row = Ui.Obj("transactionrow", transaction.gameObject, false);
        Ui.Tmp("trdate", row);
        Ui.Tmp("trby", row);
        Ui.Tmp("tramount", row);
        Ui.Tmp("trdebit", row, "Debit");
        Ui.Tmp("trcredit", row, "Credit");
        Ui.Set(transaction, "Loader", Ui.Obj("TransactionLoader", wallet, false));
        Ui.Set(transaction, "UTransclist", new List<Transaction.UTrans>());

        var web = Ui.Add<SampleWebView>(addbalance);
        var payable = Ui.TmpInput("payableamount", addbalance);
        // Each loop pass captures its own a, so addamount100 passes "100" and addamount500 passes
        // "500".
        foreach (var a in new[] { "100", "500" })
            Ui.Button("addamount" + a, addbalance).onClick.AddListener(() => web.getamount(a));
        Ui.Button("ButtonPay", addbalance).onClick.AddListener(web.clickonbuttonpay);
        var pay = Ui.Get("RazorPayPaymentPanel");
        var status = Ui.Text("status", pay);
        Ui.Add<Animation>(status.gameObject);
        // WebClose runs before the panel is hidden.
        Ui.Button("ButtonPayClose", pay).onClick.AddListener(() =>
        {
            web.WebClose();
            pay.SetActive(false);
        });
        Ui.Set(web, "status", status);
        Ui.Set(web, "payableamount", payable);
        Ui.Set(web, "RazorPayPaymentPanel", pay);
        Ui.Set(web, "Loader", Ui.Obj("PayLoader", pay, false));

        // Each inbox gets its panel object and an empty message list; the portal inbox's list type
        // differs from that of the two game inboxes.
        var inbox = Inbox<RalraviaInbox>("Notification", "RalraviaInbox", "inbox");
        Ui.Set(inbox, "ralraviainbox", Ui.Get("Notification"));
        Ui.Set(inbox, "ScrbMsg", new List<RalraviaInbox.bazInbox>());
        var scrb = Inbox<ScrbInbox>("scrinbox", "ScrbInbox", "scrb");
        Ui.Set(scrb, "scrbinbox", Ui.Get("scrinbox"));
        Ui.Set(scrb, "ScrbMsg", new List<ScrbInbox.SMInbox>());
        var snk = Inbox<SnakeInbox>("snkinbox", "SnakeInbox", "snk");
        Ui.Set(snk, "snkinbox", Ui.Get("snkinbox"));
        Ui.Set(snk, "SnkMsg", new List<SnakeInbox.SMInbox>());
    }

    public static void Wire() { }

    /// <summary>
    /// Makes a count text on the panel, adds the script on its own child object with a row template
    /// holding one text, and sets msg_count and Loader. With prefix snk the names are
    /// snk_msg_count, snkrow, snkrowmsg and snkLoader.
    /// </summary>
    static T Inbox<T>(string panelName, string name, string prefix) where T : MonoBehaviour
    {
        var panel = Ui.Get(panelName);
        var count = Ui.Tmp(prefix + "_msg_count", panel);
        var script = Ui.Add<T>(name, panel);
        Ui.Tmp(prefix + "rowmsg", Ui.Obj(prefix + "row", script.gameObject));
        Ui.Set(script, "msg_count", count);
        Ui.Set(script, "Loader", Ui.Obj(prefix + "Loader", panel, false));
        return script;
    }
}
