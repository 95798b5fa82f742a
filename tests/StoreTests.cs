/*
 * Checks the cash shop, the god-version purchase and the rewarded-ad button against the scene's
 * purchase controller and the Advertisement result that SceneTest sets. Clicking a product or the
 * god-version button only logs that nothing was paid; gold and the god version change only through
 * PurchaseManager.ProcessPurchase, which also writes the save file. The ad tests set
 * Advertisement.result or network reachability before calling StartAds, and the no-network case
 * reloads so the button reads reachability at load.
 */
using System.IO;
using System.Linq;
using Fungus;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class StoreTests : SceneTest
{
    [Fact]
    public void The_cash_shop_lists_the_gold_packs_the_store_never_pays_and_a_completed_purchase_adds_gold()
    {
        var controller = PurchaseManager.instance.controller;
        // The first product is non-consumable and the other three are consumable.
        Assert.Equal(new[] { ProductType.NonConsumable, ProductType.Consumable, ProductType.Consumable, ProductType.Consumable },
            controller.products.all.Select(p => p.definition.type));
        Assert.False(Data.isGodVersion);

        var cash = Find<PanelCash>("PanelCash");
        cash.Open();
        Frames(1);
        // Opening the shop deactivates the back-key manager, and Escape closes the shop and
        // reactivates it.
        Assert.False(Find("BackKeyManager").activeSelf);
        Assert.Equal(new[] { "cash001", "cash002", "cash003" }, cash.productButton.Select(b => b.itemID));
        Assert.Equal(new[] { "cash001", "cash002", "cash003" }, cash.productButton.Select(b => b.iconProduct.sprite.name));
        Assert.All(cash.productButton, b => Assert.True(b.gameObject.activeInHierarchy));

        // Clicking a gold pack or the god-version button changes nothing and only logs that it was
        // not paid.
        cash.productButton[1].OnClick();
        Find<ButtonBuyItem>("Buyitem004").BuyGodVersion();
        Assert.Equal((0, false), (Data.playerInfo.userGold, Data.isGodVersion));
        Assert.Contains("banana5000 was not paid", output.ToString());
        Assert.Contains("godversion was not paid", output.ToString());

        // Completing cash002's purchase adds 5000 gold, updates the coin text and persists the
        // gold in save.json.
        PurchaseManager.instance.ProcessPurchase(new PurchaseEventArgs(controller.products.WithID(cash.productButton[1].productID)));
        Assert.Equal((5000, "5000"), (Data.playerInfo.userGold, Find<Text>("CoinText").text));
        Assert.Equal(5000, new JSONObject(File.ReadAllText(Path.Combine(save, "save.json"))).GetField("playerInfo").GetField("userGold").i);
        // The non-consumable first product unlocks the god version, which equips FA003.
        Assert.Equal(PurchaseProcessingResult.Complete,
            PurchaseManager.instance.ProcessPurchase(new PurchaseEventArgs(controller.products.all[0])));
        Assert.Equal((true, "FA003"), (Data.isGodVersion, Data.playerInfo.userFA));

        Input.Hold(KeyCode.Escape);
        Frames(1);
        Assert.False(Find("PanelCash").activeSelf);
        Assert.True(Find("BackKeyManager").activeSelf);
        cash.Open();
        Frames(1);
        Input.Hold(KeyCode.Escape);
        Frames(1);
        Assert.False(Find("PanelCash").activeSelf);
    }

    [Fact]
    public void A_watched_ad_gives_one_more_life_and_a_skipped_one_enables_the_button_again()
    {
        var ads = Find<ButtonAds>("ButtonAds");
        var button = Find<Button>("ButtonAds");
        var check = Find("ButtonAds").transform.GetChild(0).GetComponent<Image>();
        // The click only asks the ReadyScene FSM to open the popup, passing along the ad button.
        ads.OnClick();
        var ready = Find<PlayMakerFSM>("ReadyScene").Fsm;
        Assert.Equal(("open ad popup", Find("ButtonAds")), (ready.events.Last(), ready.GetFsmGameObject("buttonPurchase").Value));
        // A finished ad raises lives to 2, disables the button and shows its check image.
        ads.StartAds();
        Frames(1);
        Assert.Equal((2, false, true), (Data.live, button.interactable, check.enabled));

        // A skipped or failed ad keeps lives at 2, re-enables the button and hides the check.
        foreach (var result in new[] { ShowResult.Skipped, ShowResult.Failed })
        {
            Advertisement.result = result;
            ads.StartAds();
            Frames(1);
            Assert.Equal((2, true, false), (Data.live, button.interactable, check.enabled));
        }
    }

    [Fact]
    public void With_no_network_the_ad_button_stays_off()
    {
        Application.internetReachability = NetworkReachability.NotReachable;
        // The reload makes the button read the missing network at start-up. StartAds then adds no
        // life and writes nothing about Advertisement.
        Load();
        Assert.False(Find<Button>("ButtonAds").interactable);
        Find<ButtonAds>("ButtonAds").StartAds();
        Frames(1);
        Assert.Equal(1, Data.live);
        Assert.DoesNotContain("Advertisement", output.ToString());
    }
}
