/*
 * Exercises the ready scene shown before a stage: boss selection, the equipment and shop popups,
 * settings, sound, PlayMaker actions, dialog skip and particles. Tests call component methods
 * directly and step the scene with Frames. They then read UI state, Data, the save file, logged
 * output, sent analytics and the events an FSM received. Frames(31) is used wherever an animation
 * or sound has to finish before its effect shows.
 */
using System.IO;
using System.Linq;
using Fungus;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ReadyTests : SceneTest
{
    /// <summary>
    /// The FSM on ReadyScene; its events list records what it was sent, and the tests read the
    /// newest with Last.
    /// </summary>
    static Fsm ReadyFsm => Find<PlayMakerFSM>("ReadyScene").Fsm;
    static string Text(string name) => Find<Text>(name).text;
    /// <summary>
    /// A sound counts as playing when the AudioSource on the SoundManager child of that name is
    /// playing.
    /// </summary>
    static bool Playing(string sound) => Find("SoundManager").transform.Find(sound).GetComponent<AudioSource>().isPlaying;
    static string English(string key) => Data.names[key].text_e;

    [Fact]
    public void Boss_select_wraps_among_unlocked_bosses_and_refreshes_after_the_animation()
    {
        var panel = Find<PanelSelectBoss>("PanelSelectBoss");
        panel.NextBoss();
        // NextBoss sets the new boss and stage at once and starts the BossNext animation; the next
        // button stays off until the animation ends.
        Assert.Equal(("boss002", "stage002_001", "BossNext"), (Data.currentBossID, Data.currentStageID, Find<Animator>("IllustShadow").stateName));
        Assert.False(Find<Button>("ButtonNextBoss").interactable);
        Frames(31);
        // Thirty-one frames later the name, shadow illustration and dress background show the new
        // boss.
        Assert.Equal(English("boss002"), Text("NameBossText"));
        Assert.Equal(("shadow_boss002", "dress002_001"), (Find<RawImage>("IllustShadow").texture.name, Find<SpriteRenderer>("IllustBackground").sprite.name));
        Assert.True(Find<Button>("ButtonNextBoss").interactable);

        panel.NextBoss();
        Frames(31);
        // With two unlocked bosses, the second step wraps back to boss001.
        Assert.Equal("boss001", Data.currentBossID);
        panel.OnDrag(new PointerEventData { delta = new Vector2(-10f, 0f) });
        panel.OnDrag(new PointerEventData { delta = new Vector2(-10f, 0f) });
        // A leftward drag goes to the previous boss, wrapping to boss002; the two drags together
        // change the boss only once.
        Assert.Equal(("boss002", "BossPrev"), (Data.currentBossID, Find<Animator>("IllustShadow").stateName));
        Frames(31);
        panel.OnDrag(new PointerEventData { delta = new Vector2(3f, 0f) });
        // A drag of 3 is too short to switch, while the following drag of 10 does switch.
        Assert.Equal("boss002", Data.currentBossID);

        panel.OnDrag(new PointerEventData { delta = new Vector2(10f, 0f) });
        Assert.Equal("boss001", Data.currentBossID);
        Find("PanelSelectBoss").SetActive(false);
        // Turning the panel off and on lets the next drag switch at once, although no frames
        // passed since the last switch.
        Find("PanelSelectBoss").SetActive(true);
        panel.OnDrag(new PointerEventData { delta = new Vector2(10f, 0f) });
        Assert.Equal("boss002", Data.currentBossID);
    }

    [Fact]
    public void The_illustration_follows_progress_and_one_boss_turns_both_buttons_off()
    {
        var panel = Find<PanelSelectBoss>("PanelSelectBoss");
        // With no cleared stages, the shadow is fully flashed.
        Assert.Equal(1f, Find<RawImage>("IllustShadow").material.GetFloat("_FlashAmount"));
        foreach (var stage in new[] { "stage001_001", "stage001_002", "stage001_003" }) Data.stageClearInfo[stage] = new StageClearInfo();
        panel.Refresh();
        // Once all three stage001 stages are cleared, the flash is off and the cleared background
        // shows, sharing its texture with the shadow.
        Assert.Equal(0f, Find<RawImage>("IllustShadow").material.GetFloat("_FlashAmount"));
        Assert.Equal("clear_stage001_003", Find<SpriteRenderer>("IllustBackground").sprite.name);
        Assert.Same(Find<SpriteRenderer>("IllustBackground").sprite.texture, Find<RawImage>("IllustShadow").texture);

        Data.bossInfo["boss002"].isUnlock = false;
        panel.Refresh();
        panel.NextBoss();
        panel.OnDrag(new PointerEventData { delta = new Vector2(10f, 0f) });
        Assert.Equal("boss001", Data.currentBossID);
        // With only boss001 unlocked, next and drag both keep it and both arrows are off; after
        // unlocking, Refresh brings switching back.
        Assert.False(Find<Button>("ButtonPrevBoss").interactable || Find<Button>("ButtonNextBoss").interactable);
        Data.bossInfo["boss002"].isUnlock = true;
        panel.Refresh();
        panel.OnDrag(new PointerEventData { delta = new Vector2(10f, 0f) });
        Assert.Equal("boss002", Data.currentBossID);
    }

    [Fact]
    public void Equip_lists_every_final_action_selects_pays_and_equips()
    {
        var items = Find("EquipPopupFA").GetComponentsInChildren<PopupItem>();
        // Items come in table order and each sprite is named after its ID; only the equipped FA001
        // is toggled on.
        Assert.Equal(new[] { "FA001", "FA002", "FA003", "FA004" }, items.Select(i => i.itemID));
        Assert.Equal(new[] { "FA001", "FA002", "FA003", "FA004" }, items.Select(i => i.GetComponent<Image>().sprite.name));
        Assert.Equal(new[] { true, false, false, false }, items.Select(i => i.toggle.isOn));
        var popup = Find<EquipPopup>("EquipPopupFA");
        var fa002 = items[1];
        fa002.OnValueChanged(true);
        Assert.True(Playing("ui_select"));
        Assert.Equal((English("FA002"), "Names=FA002"), (popup.nameText.text, Text("TextItemName")));
        Assert.True(popup.isChanged);
        // Selecting FA002 marks a change, but with no gold the equip button stays off.
        Assert.False(popup.buttonEquip.interactable);

        popup.EquipSelectedItem();
        // Equipping without enough gold logs Price Incorrect and leaves FA001 equipped.
        Assert.Contains("Price Incorrect", output.ToString());
        Assert.Equal("FA001", Data.playerInfo.userFA);
        Data.playerInfo.userGold = 500;
        popup.EquipSelectedItem();
        // From 500 gold FA002 costs 300, and the remaining 200 shows on the player, the coin text
        // and the buyFA event.
        Assert.Equal(("FA002", 200, "200"), (Data.playerInfo.userFA, Data.playerInfo.userGold, popup.coinText.text));
        Assert.EndsWith(".buyFA", Analytics.sent[^1].name);
        Assert.Equal(200, Analytics.sent[^1].data["currentBanana"]);

        popup.RefreshItems();
        // Refreshing moves the toggle to the equipped FA002 and clears isChanged; picking FA001
        // again counts as a change.
        Assert.Equal(new[] { false, true, false, false }, items.Select(i => i.toggle.isOn));
        Assert.False(popup.isChanged);
        popup.currentItem = "FA001";
        popup.CheckIsChanged();
        Assert.True(popup.isChanged);
        var icon = Find<ButtonEquip>("ButtonEquipFA");
        icon.RefreshButton();
        // The equip button takes the equipped item's sprite after two frames.
        Frames(2);
        Assert.Equal("FA002", icon.GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void Equip_items_show_lock_god_and_price_states()
    {
        // Children without an itemID are skipped, so the dictionary keys are the bomb IDs.
        var bombs = Find("EquipPopupBomb").GetComponentsInChildren<PopupItem>(true).Where(i => i.itemID != null).ToDictionary(i => i.itemID);
        // bomb001 and bomb002 can be picked, but bomb003 and bomb004 cannot. Owned bomb001 shows
        // no price, and at zero gold bomb002 shows 200 in the asserted color.
        Assert.Equal((true, true, false, false), (bombs["bomb001"].toggle.interactable, bombs["bomb002"].toggle.interactable, bombs["bomb003"].toggle.interactable, bombs["bomb004"].toggle.interactable));
        Assert.Equal(("", "200"), (bombs["bomb001"].priceText.text, bombs["bomb002"].priceText.text));
        Assert.Equal(new Color(1, 0.4f, 0.4f).ToString(), bombs["bomb002"].priceText.color.ToString());

        Data.isGodVersion = true;
        Data.playerInfo.userGold = 200;
        // Lock and price state are read again when an item is enabled, so both items are toggled
        // off and on after the change.
        foreach (var id in new[] { "bomb002", "bomb004" }) { bombs[id].gameObject.SetActive(false); bombs[id].gameObject.SetActive(true); }
        Assert.True(bombs["bomb004"].toggle.interactable);
        // In the god version bomb004 opens, and with 200 gold bomb002 shows its price in another
        // color.
        Assert.Equal(new Color(250f / 255f, 1, 167f / 255f).ToString(), bombs["bomb002"].priceText.color.ToString());
    }

    [Fact]
    public void The_item_shop_offers_buys_and_keeps_items()
    {
        var shop = new[] { "item002", "item004", "item005" }.ToDictionary(id => id, id => Find<ButtonBuyItem>("Buy" + id));
        foreach (var button in shop.Values) button.RefreshButton();
        // At zero gold only item004 can be clicked.
        Assert.Equal((false, true, false), (Find<Button>("Buyitem002").interactable, Find<Button>("Buyitem004").interactable, Find<Button>("Buyitem005").interactable));
        Assert.Equal(new Color(1, 0.4f, 0.4f).ToString(), shop["item002"].priceText.color.ToString());

        shop["item004"].OnClick();
        // Clicking item004 sends open god version to the ready FSM instead of buying.
        Assert.Equal("open god version", ReadyFsm.events.Last());
        Data.playerInfo.userGold = 200;
        shop["item002"].RefreshButton();
        Assert.True(Find<Button>("Buyitem002").interactable);
        shop["item002"].OnClick();
        Assert.Equal(("purchase item", English("item002")), (ReadyFsm.events.Last(), Text("TextItemName")));
        // Clicking an affordable item does not buy it. It sends purchase item, shows the item name
        // and stores the button in buttonPurchase for the later Purchase.
        Assert.Same(Find("Buyitem002"), ReadyFsm.GetFsmGameObject("buttonPurchase").Value);

        shop["item002"].Purchase();
        shop["item002"].RefreshButton();
        // Purchase takes 150 from 200, leaving 50, and writes the item into the save JSON.
        Assert.Equal((50, "item002"), (Data.playerInfo.userGold, Data.saveJSON.GetField("userItem")[0].str));
        // An owned item shows its check, hides its price and can't be clicked again, also after
        // the shop is reopened.
        Assert.Equal((true, false, false), (shop["item002"].imageCheck.enabled, shop["item002"].priceText.enabled, Find<Button>("Buyitem002").interactable));
        Assert.EndsWith(".buyItem", Analytics.sent[^1].name);
        Assert.Equal(English("item002") + ", itemPrice : 150", Analytics.sent[^1].data["boughtItem"]);

        Find("PanelShop").SetActive(false);
        Find("PanelShop").SetActive(true);
        shop["item002"].RefreshButton();
        Assert.Equal((true, false), (shop["item002"].imageCheck.enabled, Find<Button>("Buyitem002").interactable));
    }

    [Fact]
    public void Settings_open_with_the_player_values_change_them_and_save_on_escape()
    {
        Data.playerInfo.controlSensitivity = 1.25f;
        Data.playerInfo.panelPosition = 3;
        var config = Find<PanelConfig>("PanelConfig");
        config.Open();
        // Open copies the player's settings into the controls and hides BackKeyManager while the
        // panel is up.
        Assert.Equal((true, true, 1.25f), (config.toggleBGM.isOn, config.toggleSE.isOn, config.sliderControlSensitivity.value));
        Assert.Equal(Data.terms["guestComment"].text_e, config.textDesc.text);
        Assert.False(Find("BackKeyManager").activeSelf);

        config.toggleBGM.isOn = false;
        // ToggleBGM and ToggleSE read the toggles' isOn, so each toggle is set before the call.
        config.ToggleBGM();
        Assert.False(Playing("bgm_ready"));
        config.toggleBGM.isOn = true;
        config.ToggleBGM();
        Assert.True(Playing("bgm_ready"));
        config.toggleSE.isOn = false;
        config.ToggleSE();
        Assert.False(Data.playerInfo.enableSE);
        config.OnControlSensitivitySliderChanged(1.75f);
        config.ChangeFramerate();
        // From 100, ChangeFramerate switches to 60 and applies it to Application, the player info
        // and the label.
        Assert.Equal((60, 60, Data.terms["optionFrameBtn02"].text_e), (Application.targetFrameRate, Data.playerInfo.targetFramerate, config.textFramerate.text));
        config.ShowCredit();
        Assert.True(config.panelCredit.activeSelf);
        config.HideCredit();
        Assert.False(config.panelCredit.activeSelf);

        Input.Hold(KeyCode.Escape);
        // Holding Escape for one frame closes the panel, brings back BackKeyManager and writes the
        // changed settings to save.json.
        Frames(1);
        Assert.False(Find("PanelConfig").activeSelf);
        Assert.True(Find("BackKeyManager").activeSelf);
        var saved = new JSONObject(File.ReadAllText(Path.Combine(save, "save.json"))).GetField("playerInfo");
        Assert.Equal((1.75f, false, 60L), (saved.GetField("controlSensitivity").f, saved.GetField("enableSE").b, saved.GetField("targetFramerate").i));
        Load();
        Find<PanelConfig>("PanelConfig").Open();
        // After a reload, the frame rate comes back from the save as 60.
        Assert.Equal((60, Data.terms["optionFrameBtn02"].text_e), (Application.targetFrameRate, Find<PanelConfig>("PanelConfig").textFramerate.text));
    }

    [Fact]
    public void The_layout_arrows_cycle_and_move_their_icons()
    {
        var config = Find<PanelConfig>("PanelConfig");
        config.Open();
        config.PreviousPanelPosition();
        // Positions run 0 to 3 and wrap. Previous from 0 gives 3, which pins the panel icon by its
        // top right corner with a 10 unit inset.
        Assert.Equal((3, Vector2.one, new Vector2(-10f, -10f)), (Data.playerInfo.panelPosition, config.iconPanel.pivot, config.iconPanel.anchoredPosition));
        config.NextPanelPosition();
        Assert.Equal((0, Vector2.zero), (Data.playerInfo.panelPosition, config.iconPanel.pivot));
        config.PreviousButtonPosition();
        // Button position 3 pivots the FA icon at its right middle and the bomb icon at its left
        // middle; Next from 3 wraps to 0.
        Assert.Equal((3, new Vector2(1f, 0.5f), new Vector2(0f, 0.5f)), (Data.playerInfo.buttonPosition, config.iconFA.pivot, config.iconBomb.pivot));
        config.NextButtonPosition();
        Assert.Equal((0, new Vector2(0.5f, 1f)), (Data.playerInfo.buttonPosition, config.iconFA.pivot));
    }

    [Fact]
    public void Switching_from_guest_play_to_an_account_makes_a_new_player_and_reloads_the_scene()
    {
        var before = Data.playerInfo.userID;
        Find<PanelConfig>("PanelConfig").SetGPGSAccount();
        // Outside guest play, the call keeps the current player.
        Assert.Equal(before, Data.playerInfo.userID);
        var oldData = Data;
        Data.isGuestPlay = true;
        Find<PanelConfig>("PanelConfig").SetGPGSAccount();
        // In guest play the old DataManager is destroyed, shown by the Unity object comparing
        // false. The SET_GUEST pref becomes 0, and Data afterwards has a new user ID.
        Assert.False(oldData);
        Assert.Equal(0, PlayerPrefs.GetInt("SET_GUEST", 1));
        Assert.NotEqual(before, Data.playerInfo.userID);
        Assert.False(Data.isGuestPlay);
    }

    [Fact]
    public void Sound_plays_effects_and_music_as_the_settings_allow()
    {
        var sound = SoundManager.instance;
        sound.Play("ui_yes", false, false, 1.5f);
        var effect = Find("SoundManager").transform.Find("ui_yes");
        // Play with pitch 1.5 activates the effect's child and plays it at that pitch; 31 frames
        // later the child is off again.
        Assert.Equal((true, true, 1.5f), (effect.gameObject.activeSelf, Playing("ui_yes"), effect.GetComponent<AudioSource>().pitch));
        Frames(31);
        Assert.False(effect.gameObject.activeSelf);

        sound.Play("bgm_stage01", true, true);
        // Starting one BGM stops the one that was playing.
        Assert.Equal((true, false), (Playing("bgm_stage01"), Playing("bgm_ready")));
        sound.Play("bgm_ready", true);
        Assert.Equal((true, false), (Playing("bgm_ready"), Playing("bgm_stage01")));
        sound.PauseBGM();
        Assert.False(Playing("bgm_ready"));
        sound.ResumeBGM();
        sound.StopBGM();
        Assert.False(Playing("bgm_ready"));
        sound.ResumeBGM();

        sound.Play("ui_yes");
        Frames(20);
        sound.Play("ui_yes");
        Frames(15);
        // Playing again at frame 20 keeps the effect going past the 31 frames that would have
        // ended the first play.
        Assert.True(Playing("ui_yes"));
        var voice = new GameObject("voice01");
        voice.transform.SetParent(Find("SoundManager").transform, false);
        voice.layer = 22;
        voice.AddComponent<AudioSource>().clip = AudioClip.Create("voice01", 22050, 1, 44100, false);
        int children = Find("SoundManager").transform.childCount;
        sound.Play("voice01");
        sound.Play("voice01");
        // Playing voice01 twice reuses its child and adds no new one.
        Assert.Equal((true, children), (Playing("voice01"), Find("SoundManager").transform.childCount));

        Find<SoundHelper>("SoundHelper").Play();
        sound.Play("coin");
        sound.StopSE();
        // StopSE turns off the effect children but leaves the music playing.
        Assert.False(effect.gameObject.activeSelf || Find("SoundManager").transform.Find("coin").gameObject.activeSelf);
        Assert.True(Playing("bgm_ready"));
        Data.playerInfo.enableSE = false;
        Data.playerInfo.enableBGM = false;
        sound.Play("coin");
        sound.Play("bgm_stage02", true, true);
        Assert.False(Playing("coin") || Playing("bgm_stage02"));
        // With effects and music disabled nothing starts, yet the requested BGM is still kept as
        // currentBGM.
        Assert.Equal("bgm_stage02", sound.currentBGM.name);
    }

    [Fact]
    public void The_sound_actions_take_pitch_0_as_1_and_pick_by_weight()
    {
        var play = (PlaySound)FsmStateAction.Create(typeof(PlaySound));
        play.soundID.Value = "ui_no";
        play.pitch.Value = 0f;
        ReadyFsm.EnterState(play);
        // A pitch of 0 is played as 1, and the action finishes at once.
        Assert.Equal((true, 1f, true), (Playing("ui_no"), Find<AudioSource>("ui_no").pitch, play.Finished));

        var random = (PlayRandomSound)FsmStateAction.Create(typeof(PlayRandomSound));
        random.soundIDs = new FsmString[] { "ui_yes", "shot00", "coin" };
        random.weights = new FsmFloat[] { 0f, 1f, 0f };
        for (int i = 0; i < 5; i++) ReadyFsm.EnterState(random);
        // Weights of 0, 1 and 0 make shot00 the only possible pick over the five runs.
        Assert.Equal((false, true, false), (Playing("ui_yes"), Playing("shot00"), Playing("coin")));
    }

    [Fact]
    public void The_FSM_helper_actions_move_set_and_log_and_the_sender_sends_done()
    {
        var mover = new GameObject("Mover");
        mover.AddComponent<PlayMakerFSM>();
        var move = (MoveConstantSpeed)FsmStateAction.Create(typeof(MoveConstantSpeed));
        move.targetObject.Value = new GameObject("Target");
        move.speed.Value = 0.1f;
        move.isReversed.Value = true;
        mover.transform.position = new Vector3(0f, -1f, 0f);
        mover.GetComponent<PlayMakerFSM>().Fsm.EnterState(move);
        Frames(3);
        Assert.Equal(0f, mover.transform.position.x, 4);
        Assert.Equal(-0.7f, mover.transform.position.y, 4);
        // Three frames at speed 0.1 move the object 0.3 toward the target at the origin, from y -1
        // to -0.7; with isReversed the z angle is 270.
        Assert.Equal(270f, mover.transform.eulerAngles.z, 3);

        var set = (HutongGames.PlayMaker.Actions.SetVector2Value)FsmStateAction.Create(typeof(HutongGames.PlayMaker.Actions.SetVector2Value));
        set.vector2Variable = ReadyFsm.GetFsmVector2("pos");
        set.vector2Value = new Vector2(1f, 2f);
        set.everyFrame = true;
        ReadyFsm.EnterState(set);
        set.vector2Value.Value = new Vector2(3f, 4f);
        // everyFrame copies the value each frame, so a change made after entering the state
        // reaches pos one frame later.
        Frames(1);
        var log = (HutongGames.PlayMaker.Actions.DebugVector2)FsmStateAction.Create(typeof(HutongGames.PlayMaker.Actions.DebugVector2));
        log.vector2Variable = ReadyFsm.GetFsmVector2("pos");
        ReadyFsm.EnterState(log);
        Assert.Contains("ReadyScene: pos: (3.0, 4.0)", output.ToString());
        log.vector2Variable = new FsmVector2 { IsNone = true };
        ReadyFsm.EnterState(log);
        // A variable marked IsNone logs None instead of a value.
        Assert.Contains("ReadyScene: None", output.ToString());

        Find<MessageSender>("MessageSender").SendEvent();
        // The sender delivers exactly one done event to the ShootingScene FSM.
        Assert.Equal("done", Find<PlayMakerFSM>("ShootingScene").Fsm.events.Single());
    }

    [Fact]
    public void Dialog_skip_keeps_advancing_until_disabled()
    {
        var dialog = Find<DialogInput>("DialogInput");
        Frames(2);
        Assert.False(dialog.nextLineFlag);
        Find<DialogInputSkipHelper>("ButtonSkip").Skip();
        Frames(1);
        // Skip sets nextLineFlag on the next frame and sets it again each frame after it is
        // cleared.
        Assert.True(dialog.nextLineFlag);
        dialog.nextLineFlag = false;
        Frames(1);
        Assert.True(dialog.nextLineFlag);
        Find("ButtonSkip").SetActive(false);
        Find("ButtonSkip").SetActive(true);
        dialog.nextLineFlag = false;
        Frames(2);
        // Re-enabling the skip button ends the skipping, so the cleared flag stays false.
        Assert.False(dialog.nextLineFlag);
    }

    [Fact]
    public void The_particle_runs_on_unscaled_time()
    {
        var particle = Find<ParticleSystem>("Particle");
        Time.timeScale = 0f;
        float before = particle.time;
        Frames(2);
        Assert.True(particle.isPlaying);
        // With time scale 0 the particle still plays and its time grows, so it runs on unscaled
        // time.
        Assert.True(particle.time > before);
        Frames(58);
        Assert.InRange(particle.time, 0.45f, 0.55f);
    }

    [Fact]
    public void The_guest_button_is_off_in_guest_play_and_play_services_live_under_DataManager()
    {
        Assert.True(Find<Button>("ButtonEnableGuestMode").interactable);
        Data.isGuestPlay = true;
        Find("ButtonEnableGuestMode").SetActive(false);
        Find("ButtonEnableGuestMode").SetActive(true);
        // The guest button reads the guest flag when enabled and turns off in guest play.
        Assert.False(Find<Button>("ButtonEnableGuestMode").interactable);
        // GPGSManager sits under DataManager, and repeated reads of its instance give the same
        // object.
        Assert.Same(Data.transform, GPGSManager.instance.transform.parent);
        Assert.Same(GPGSManager.instance, GPGSManager.instance);
    }
}
