// The engine's part that Unity would do: builds the scene the scripts expect (objects, tags,
// inspector fields), boots it as the loading scene does, and supplies the FSM graphs' reactions.
using System;
using System.IO;
using System.Linq;
using Fungus;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    static readonly string[] Effects = { "shot00", "coin", "ui_select", "ui_yes", "ui_no" };
    static readonly string[] Musics = { "bgm_ready", "bgm_stage01", "bgm_stage02", "bgm_stage03" };
    static readonly string[] ShopItems = { "item001", "item002", "item003", "item004", "item005" };

    /// <summary>Builds the scene and boots it; the save lives in savePath.</summary>
    public static void Load(string savePath)
    {
        Directory.CreateDirectory(savePath);
        Application.persistentDataPath = savePath;
        Engine.sceneLoader = index => Load(savePath);
        Fsm.graph = React;

        var localization = Root("Localization");
        localization.AddComponent<Localization>();

        var sound = Root("SoundManager");
        sound.AddComponent<SoundManager>();
        foreach (var id in Effects) Sound(id, sound, 21, false);
        foreach (var id in Musics) Sound(id, sound, 20, true);

        var data = Root("DataManager");
        Obj("PoolManager", data);
        Obj("BackKeyManager", data);
        var dataManager = data.AddComponent<DataManager>();

        var achievement = Root("AchievementManager");
        var newItem = Obj("PanelNewItem", achievement, false);
        newItem.AddComponent<PlayMakerFSM>();
        var achievementManager = achievement.AddComponent<AchievementManager>();
        achievementManager.panelNewItem = newItem;
        achievementManager.newItemIcon = Obj("NewItemIcon", newItem).AddComponent<Image>();
        achievementManager.textNewItemTitle = Label("TextNewItemTitle", newItem, "");
        achievementManager.textNewItem = Label("TextNewItem", newItem, "");
        newItem.AddComponent<TextConverter>();

        var result = Root("PanelResult");
        var panelResult = result.AddComponent<PanelResult>();
        panelResult.textResultTime = Label("TextResultTime", result, "");
        panelResult.textResultCloth = Label("TextResultCloth", result, "");
        panelResult.textResultFA = Label("TextResultFA", result, "");
        panelResult.textResultBomb = Label("TextResultBomb", result, "");
        panelResult.textResultGetBanana = Label("TextResultGetBanana", result, "");
        panelResult.textResultAchievement = Label("TextResultAchievement", result, "");
        panelResult.textResultBananaResult = Label("TextResultBananaResult", result, "");
        result.AddComponent<TextConverter>();

        var shooting = BuildShootingScene(dataManager);
        var ready = BuildReadyScene();
        var readyFsm = ready.GetComponent<PlayMakerFSM>();
        var purchase = Root("PurchaseManager").AddComponent<PurchaseManager>();
        purchase.readyScenePanelCash = purchase.gameScenePanelCash = Find<PanelCash>("PanelCash");
        purchase.shootingScene = shooting;

        // Boot, as the loading scene does.
        foreach (var go in new[] { localization, sound, data, achievement, result }) go.SetActive(true);
        var loading = Root("Loading");
        loading.SetActive(true);
        loading.AddComponent<PlayMakerFSM>().Fsm.EnterState(FsmStateAction.Create(typeof(LoadFromCloud)));
        dataManager.GetPlayerDataFromJson();
        purchase.gameObject.SetActive(true);
        ready.SetActive(true);
        var music = (PlaySound)FsmStateAction.Create(typeof(PlaySound));
        music.soundID.Value = "bgm_ready";
        music.isBGM.Value = music.resetBGM.Value = true;
        readyFsm.Fsm.EnterState(music);
        Engine.RunFrame(1f / 60f);
    }

    static GameObject BuildShootingScene(DataManager dataManager)
    {
        var shooting = Root("ShootingScene");
        shooting.AddComponent<PlayMakerFSM>();
        var player = Obj("Player", shooting);
        player.tag = "Player";
        player.transform.localPosition = new Vector3(0f, -1.5f, 0f);
        player.AddComponent<PlayMakerFSM>();
        Obj("ChargedEffect", player, false);
        Obj("BombChargedEffect", player, false);
        var boss = Obj("Boss", shooting);
        boss.tag = "Boss";
        boss.transform.localPosition = new Vector3(0f, 2f, 0f);
        boss.AddComponent<PlayMakerFSM>();
        var boundary = Obj("Boundary", shooting);
        boundary.transform.localPosition = new Vector3(0f, 0.5f, 0f);
        var box = boundary.AddComponent<BoxCollider2D>();
        box.size = new Vector2(4f, 5f);
        box.isTrigger = true;
        boundary.AddComponent<DestroyByBoundary>();
        Obj("TouchPad", shooting).AddComponent<PlayerMove>().boundary = box;

        var hud = Obj("PanelButtons", shooting);
        var buttons = hud.AddComponent<PanelButtons>();
        buttons.panelCoinFrame = Rect("PanelCoinFrame", hud);
        dataManager.currentCoinText = Label("CurrentCoinText", buttons.panelCoinFrame.gameObject, "0");
        buttons.buttonPause = Rect("ButtonPause", hud);
        buttons.panelAttackButton = Rect("PanelAttackButton", hud);
        buttons.buttonFinalAttack = Rect("ButtonFinalAttack", buttons.panelAttackButton.gameObject);
        buttons.buttonBomb = Rect("ButtonBomb", buttons.panelAttackButton.gameObject);

        var faController = Obj("FinalAttackController", shooting).AddComponent<PlayMakerFSM>();
        var bombController = Obj("BombController", shooting).AddComponent<PlayMakerFSM>();
        foreach (var id in new[] { "bomb001", "bomb002", "bomb003", "bomb004" }) Obj(id, bombController.gameObject, false);
        var balloon = Obj("SpeechBalloon", shooting);
        Obj("BalloonText", balloon).AddComponent<TextMesh>();

        var fa = buttons.buttonFinalAttack.gameObject;
        fa.AddComponent<Button>(); fa.AddComponent<Image>().fillAmount = 0f;
        fa.AddComponent<ButtonFACharger>().finalAttackController = faController;
        var bomb = buttons.buttonBomb.gameObject;
        bomb.AddComponent<Button>(); bomb.AddComponent<Image>().fillAmount = 0f;
        var charger = bomb.AddComponent<ButtonBombCharger>();
        charger.bombController = bombController;
        charger.speechBalloon = balloon;

        var lives = Obj("IconPlayerRemain", shooting);
        lives.AddComponent<RawImage>().texture = Resources.Load<Texture>("Images/UI/life");
        lives.AddComponent<IconPlayerRemain>();
        Obj("MessageSender", shooting).AddComponent<MessageSender>();

        var bullet = Engine.NewAsset("Bullet");
        bullet.AddComponent<SpriteRenderer>();
        bullet.AddComponent<Bullet>();
        bullet.AddComponent<BoxCollider2D>().size = new Vector2(0.1f, 0.1f);
        var enemy = Engine.NewAsset("Enemy");
        enemy.AddComponent<SpriteRenderer>();
        enemy.AddComponent<Enemy>();
        enemy.AddComponent<PlayMakerFSM>();

        dataManager.shootingScene = shooting.transform;
        dataManager.playerObject = player;
        dataManager.bossObject = boss;
        dataManager.bulletPrefab = bullet;
        dataManager.enemyPrefab = enemy;
        dataManager.buttonBomb = charger;
        return shooting;
    }

    static GameObject BuildReadyScene()
    {
        var ready = Root("ReadyScene");
        var readyFsm = ready.AddComponent<PlayMakerFSM>();
        var popup = Obj("PopupPurchase", ready);
        readyFsm.Fsm.GetFsmGameObject("textItemName").Value = Label("TextItemName", popup, "").gameObject;
        readyFsm.Fsm.GetFsmGameObject("textItemDesc").Value = Label("TextItemDesc", popup, "").gameObject;
        popup.AddComponent<TextConverter>();

        var select = Obj("PanelSelectBoss", ready);
        var shadow = Obj("IllustShadow", select);
        shadow.AddComponent<RawImage>(); shadow.AddComponent<Animator>();
        var selectBoss = select.AddComponent<PanelSelectBoss>();
        selectBoss.illustShadow = shadow.GetComponent<RawImage>();
        selectBoss.illustBackground = Obj("IllustBackground", select).AddComponent<SpriteRenderer>();
        selectBoss.nameBossText = Label("NameBossText", select, "");
        selectBoss.descBossText = Label("DescBossText", select, "");
        selectBoss.buttonPrevBoss = Obj("ButtonPrevBoss", select).AddComponent<Button>();
        selectBoss.buttonNextBoss = Obj("ButtonNextBoss", select).AddComponent<Button>();
        selectBoss.textConverter = select.AddComponent<TextConverter>();

        var coin = Obj("PanelCoin", ready);
        var panelCoin = coin.AddComponent<PanelCoin>();
        panelCoin.coinText = Label("CoinText", coin, "");

        EquipPopup(ready, readyFsm, "EquipPopupFA", POPUP_TYPE.FINAL_ACTION);
        EquipPopup(ready, readyFsm, "EquipPopupBomb", POPUP_TYPE.BOMB);
        Obj("ButtonEquipFA", ready).AddComponent<Image>().gameObject.AddComponent<ButtonEquip>().popupType = POPUP_TYPE.FINAL_ACTION;
        Obj("ButtonEquipBomb", ready).AddComponent<Image>().gameObject.AddComponent<ButtonEquip>().popupType = POPUP_TYPE.BOMB;

        var shop = Obj("PanelShop", ready);
        foreach (var id in ShopItems)
        {
            var go = Obj("Buy" + id, shop);
            go.AddComponent<Button>(); go.AddComponent<Image>();
            var buy = go.AddComponent<ButtonBuyItem>();
            buy.itemID = id;
            buy.readyScene = readyFsm;
            buy.imageCheck = Obj("Check", go).AddComponent<Image>();
            buy.priceText = Label("Price", go, "");
        }

        var cash = Obj("PanelCash", ready, false);
        cash.AddComponent<PlayMakerFSM>();
        var panelCash = cash.AddComponent<PanelCash>();
        panelCash.panelCoin = panelCoin;
        var dummy = Obj("DummyProduct", Obj("Content", cash), false);
        dummy.AddComponent<Button>();
        var product = dummy.AddComponent<ButtonProduct>();
        product.textTitle = Label("TextTitle", dummy, "");
        product.textDescription = Label("TextDescription", dummy, "");
        product.textPrice = Label("TextPrice", dummy, "");
        product.iconProduct = Obj("IconProduct", dummy).AddComponent<Image>();
        panelCash.dummy = product;

        var ads = Obj("ButtonAds", ready);
        ads.AddComponent<Button>();
        Obj("Check", ads).AddComponent<Image>().enabled = false;
        ads.AddComponent<ButtonAds>().readyScene = readyFsm;

        var config = Obj("PanelConfig", ready, false);
        config.AddComponent<PlayMakerFSM>();
        var panelConfig = config.AddComponent<PanelConfig>();
        Label("Title", config, "Terms=config");
        panelConfig.toggleBGM = Obj("ToggleBGM", config).AddComponent<Toggle>();
        panelConfig.toggleSE = Obj("ToggleSE", config).AddComponent<Toggle>();
        panelConfig.sliderControlSensitivity = Obj("SliderSensitivity", config).AddComponent<Slider>();
        panelConfig.textFramerate = Label("TextFramerate", config, "Terms=optionFrameBtn01");
        panelConfig.textDesc = Label("TextDesc", config, "");
        panelConfig.panelCredit = Obj("PanelCredit", config, false);
        Label("TextCredit", panelConfig.panelCredit, "Terms=credit");
        panelConfig.iconPanel = Rect("IconPanel", config);
        panelConfig.iconFA = Rect("IconFA", config);
        panelConfig.iconBomb = Rect("IconBomb", config);
        panelConfig.configTextConverter = config.AddComponent<TextConverter>();

        var achievements = Obj("PanelAchievement", ready, false);
        achievements.AddComponent<PlayMakerFSM>();
        var scroll = Obj("Scroll", achievements).AddComponent<ScrollRect>();
        var grid = Rect("Grid", scroll.gameObject);
        scroll.content = grid;
        for (int i = 0; i < 5; i++)
        {
            var row = Obj("Row" + i, grid.gameObject);
            ((RectTransform)row.transform).sizeDelta = new Vector2(1080f, 340f);
            var button = row.AddComponent<ButtonAchievement>();
            button.currentAchieveID = string.Empty;
            button.textTitle = Label("TextTitle", row, "");
            button.textDesc = Label("TextDesc", row, "");
            button.iconReward = Obj("IconReward", row).AddComponent<Image>();
            button.sliderProgress = Obj("SliderProgress", row).AddComponent<Slider>();
            button.textProgress = Label("TextProgress", row, "");
            button.textRewardCount = Label("TextRewardCount", row, "");
            row.AddComponent<TextConverter>();
        }
        var panelAchievement = achievements.AddComponent<PanelAchievement>();
        panelAchievement.scrollRect = scroll;
        panelAchievement.grid = grid;

        Obj("ButtonEnableGuestMode", ready).AddComponent<ButtonEnableGuestMode>();
        var dialog = Obj("DialogInput", ready).AddComponent<DialogInput>();
        Obj("ButtonSkip", ready).AddComponent<DialogInputSkipHelper>().dialogInput = dialog;
        var particle = Obj("Particle", ready);
        particle.AddComponent<ParticleSystem>();
        particle.AddComponent<UnscaledTimeParticle>();
        Obj("SoundHelper", ready).AddComponent<SoundHelper>().soundID = "ui_yes";
        return ready;
    }

    static void EquipPopup(GameObject ready, PlayMakerFSM readyFsm, string name, POPUP_TYPE type)
    {
        var go = Obj(name, ready);
        go.AddComponent<ToggleGroup>();
        var item = Obj(type == POPUP_TYPE.BOMB ? "DummyBomb" : "DummyFA", go, false);
        item.AddComponent<Image>();
        var popupItem = item.AddComponent<PopupItem>();
        popupItem.toggle = item.AddComponent<Toggle>();
        popupItem.priceText = Label("Price", item, "");
        var popup = go.AddComponent<EquipPopup>();
        popup.popupType = type;
        popup.dummy = popupItem;
        popup.readyScene = readyFsm;
        popup.nameText = Label("NameText", go, "");
        popup.descText = Label("DescText", go, "");
        popup.coinText = Label("CoinText", go, "");
        popup.buttonEquip = Obj("ButtonEquipSelected", go).AddComponent<Button>();
        popup.panelConverter = go.AddComponent<TextConverter>();
    }

    /// <summary>What the scene's FSM graphs do on the events the scripts send.</summary>
    static void React(Fsm fsm, string eventName)
    {
        if (eventName == "hide") fsm.Owner.SetActive(false);
        if (eventName == "show") fsm.Owner.GetComponent<TextConverter>()?.ConvertText();
        if (eventName == "purchase item" || eventName == "open god version" || eventName == "open ad popup")
            Find<TextConverter>("PopupPurchase").ConvertText();
        if (eventName == "move" && fsm.Owner.GetComponent<Enemy>() != null)
            fsm.EnterState(FsmStateAction.Create(typeof(ShotAction)));
    }

    static GameObject Root(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    static GameObject Obj(string name, GameObject parent, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    static RectTransform Rect(string name, GameObject parent) => (RectTransform)Obj(name, parent).transform;

    static Text Label(string name, GameObject parent, string text)
    {
        var label = Obj(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static void Sound(string id, GameObject parent, int layer, bool active)
    {
        var go = Obj(id, parent, active);
        go.layer = layer;
        go.AddComponent<AudioSource>().clip = AudioClip.Create(id, 22050, 1, 44100, false);
    }

    /// <summary>The object of that name, an active one first, else an inactive one.</summary>
    public static GameObject Find(string name) =>
        Engine.AllObjects().Where(go => go.name == name).OrderBy(go => go.activeInHierarchy ? 0 : 1).FirstOrDefault();

    public static T Find<T>(string name) where T : Component => Find(name)?.GetComponent<T>();
}
