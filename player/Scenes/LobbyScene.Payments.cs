using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The payments: the recharge pop-up (gift code and card top-up tabs, named by the codes their
/// configs use), gold for a card, the egg break, and the lobby buttons that open them.
/// </summary>
public static partial class LobbyScene
{
    static readonly string[] telcoCodes = { "VIETTEL", "MOBIFONE", "VINAPHONE" };

    static partial void AddPayments(Transform canvas, Transform bar, LobbyCtl lobby)
    {
        var recharge = Popup<RechargeCtl>("Recharge", canvas, out var body);
        recharge.body = body;
        Build.Button("BtnClose", body, recharge, nameof(RechargeCtl.Close));
        var tabs = RechargeTabs(body, true, "GIFTCODE", "CARD");
        recharge.tabGroupCtl = tabs[0].tabGroupCtl;
        recharge.giftCodeIpf = Build.Field("IpfCode", tabs[0].content.transform);
        Build.Button("BtnSend", tabs[0].content.transform, recharge, nameof(RechargeCtl.SendGiftCode));
        TopUpCard(tabs[1].content.AddComponent<TopUpCardCtl>());
        Build.Button("BtnRecharge", bar, recharge, nameof(RechargeCtl.Show));

        var exchange = Popup<ExchangeCtl>("Exchange", canvas, out body);
        exchange.body = body;
        Close(body, exchange.gameObject);
        var tile = exchange.ele = TelcoTemplate("Telco", Build.Go("Tiles", body).transform);
        tile.btn = tile.GetComponent<Button>();
        tile.costText = Build.Text("TxtCost", tile.transform);
        tile.sprts = Build.Sprites(telcoCodes);
        exchange.hisEle = PaymentHistory(body, "BtnHis", exchange, nameof(ExchangeCtl.ShowHis), 10, 5);
        exchange.hisEleAll = PaymentHistory(body, "BtnHisAll", exchange, nameof(ExchangeCtl.ShowAllUserHis), 8, 4);
        Build.Button("BtnExchange", bar, exchange, nameof(ExchangeCtl.Show));

        // no Show of its own: the lobby button turns it on, its OnEnable loads it
        var egg = Build.Add<EggBreakCtl>("EggBreak", canvas, false);
        Close(egg.transform, egg.gameObject);
        egg.telcoSprts = Build.Sprites(telcoCodes);
        egg.telColEle = TelcoTemplate("Telco", Build.Go("Telcos", egg.transform).transform);
        egg.valueEle = TelcoTemplate("Value", Build.Go("Values", egg.transform).transform);
        egg.anim = new Animator[3];
        egg.moneyTexts = new TextMeshProUGUI[3];
        egg.eggBreakCard = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            var eggButton = Build.Button("Egg", egg.transform, egg, nameof(EggBreakCtl.Break), i);
            egg.anim[i] = eggButton.gameObject.AddComponent<Animator>();
            egg.moneyTexts[i] = Build.Text("TxtMoney", eggButton.transform);
            egg.eggBreakCard[i] = Build.Image("Card", eggButton.transform, "card").gameObject;
        }
        Build.Button("BtnEggBreak", bar, egg.gameObject, nameof(GameObject.SetActive), true);
    }

    /// <summary>The card top-up panel: card type tabs (the server's codes), serial, pin, amount drop-down, rates, history.</summary>
    static void TopUpCard(TopUpCardCtl card)
    {
        var panel = card.transform;
        card.tabGroupCtl = RechargeTabs(panel, false, "VIETTEL", "MOBIFONE", "VINAPHONE", "VIETNAMOBILE")[0].tabGroupCtl;
        card.seriIpf = Build.Field("IpfSerial", panel);
        card.pinIpf = Build.Field("IpfPin", panel);
        var drop = card.dropdown = Build.Add<DropDownCustom>("DropDown", panel);
        drop.txt = Build.Text("TxtValue", drop.transform);
        drop.pop = Build.Go("List", drop.transform);
        Build.Button("BtnOpen", drop.transform, drop.pop, nameof(GameObject.SetActive), true);
        drop.element = Build.Button("Item", drop.pop.transform, active: false).gameObject;
        Build.Text("Label", drop.element.transform);
        Build.Button("BtnTopUp", panel, card, nameof(TopUpCardCtl.DoTopUp));
        card.rateEle = Build.Text("Rate", Build.Go("Rates", panel).transform);
        card.hisEle = PaymentHistory(panel, "BtnHis", card, nameof(TopUpCardCtl.ShowRechargeHis), 0, 6);
        card.popRechargeHis = card.hisEle.transform.parent.gameObject;
    }

    /// <summary>A tab group and its tabs, each named by its code; with content, each tab has a hidden panel of that name under parent.</summary>
    static TabEleCtl[] RechargeTabs(Transform parent, bool content, params string[] names)
    {
        var group = Build.Add<TabGroupCtl>("Tabs", parent);
        group.colors = new[] { Color.yellow, Color.white };
        return System.Array.ConvertAll(names, name =>
        {
            var tab = Build.Button(name, group.transform).gameObject.AddComponent<TabEleCtl>();
            tab.GetComponent<Button>().onClick.AddPersistentListener(tab, nameof(TabEleCtl.SetOnClick));
            tab.tabGroupCtl = group;
            tab.bg = Build.Image("On", tab.transform, "tab_on").gameObject;
            tab.contentText = Build.Text("Label", tab.transform, name);
            if (content) tab.content = Build.Go(name, parent, false);
            return tab;
        });
    }

    /// <summary>A TelcoCtl template on its own button: its image (a provider's or the chosen mark) and value text.</summary>
    static TelcoCtl TelcoTemplate(string name, Transform parent)
    {
        var choice = Build.Button(name, parent).gameObject.AddComponent<TelcoCtl>();
        choice.img = Build.Image("Img", choice.transform, "chosen");
        choice.valueText = Build.Text("TxtValue", choice.transform);
        return choice;
    }

    /// <summary>
    /// A hidden history panel opened by a button that also runs target's method to fill it; its
    /// row template: images (a light then a dark set, for alternate rows) then texts.
    /// </summary>
    static GameObject PaymentHistory(Transform parent, string button, Object target, string method, int images, int texts)
    {
        var panel = Build.Go(button.Substring(3), parent, false);
        Build.Button(button, parent, panel, nameof(GameObject.SetActive), true).onClick.AddPersistentListener(target, method);
        Close(panel.transform, panel);
        var row = Build.Go("Row", panel.transform);
        for (int i = 0; i < images; i++) Build.Image("Bg", row.transform);
        for (int i = 0; i < texts; i++) Build.Text("Txt", row.transform);
        return row;
    }
}
