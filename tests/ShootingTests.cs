/*
 * Drives the shooting scene through its public hooks and checks what a run does. StartRun resets
 * the equipment, adds owned items, recomputes buffs and then activates the scene. Tests then
 * either enter a ShotAction on the boss FSM or build bullets and moves by hand, step the engine
 * with Frames, and inspect bullets, the pool, FSM event lists and the DataManager singleton. Each
 * test relies on the fresh scene and save folder that SceneTest sets up, so anything written
 * through Data starts anew per test. Fired sees only bullets still parented under the shooting
 * scene, so a bullet returned to the pool drops out of it.
 */
using System.Linq;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ShootingTests : SceneTest
{
    static GameObject Player => Find("Player");
    static Fsm PlayerFsm => Player.GetComponent<PlayMakerFSM>().Fsm;

    /// <summary>
    /// CalculateBuff must run after the items are added, and the scene is activated only
    /// afterwards, because activation reads the computed buffs; the first test shows the listed
    /// items are spent by then and userItem ends empty.
    /// </summary>
    static void StartRun(params string[] items)
    {
        Data.ResetPlayerEquip();
        Data.userItem.AddRange(items);
        Data.CalculateBuff();
        Find("ShootingScene").SetActive(true);
    }

    /// <summary>
    /// The ShotAction is created outside any state and entered on the boss FSM.
    /// forceNextPatternNumber picks the pattern, and -1 leaves the draw to the action; entering
    /// consumes the forced value and resets it to -1.
    /// </summary>
    static ShotAction EnterShotAction(int forcedPattern)
    {
        var action = (ShotAction)FsmStateAction.Create(typeof(ShotAction));
        action.forceNextPatternNumber.Value = forcedPattern;
        Find("Boss").GetComponent<PlayMakerFSM>().Fsm.EnterState(action);
        return action;
    }

    /// <summary>
    /// Only bullets under the shooting scene are returned, so a bullet parented back to the pool
    /// manager no longer counts.
    /// </summary>
    static Bullet[] Fired() => Data.shootingScene.GetComponentsInChildren<Bullet>();

    [Fact]
    public void Run_start_resets_the_run_applies_pending_rewards_and_uses_up_owned_items_as_buffs()
    {
        // Pending achievement rewards sit in two parallel lists of IDs and types, which the run
        // start is expected to apply and empty; the BOMB entry becomes the equipped bomb.
        Data.currentBossID = "boss002";
        Data.playerInfo.userFA = "FA002";
        AchievementManager.instance.newItemIDs.AddRange(new[] { "bomb002", "item005" });
        AchievementManager.instance.newItemType.AddRange(new[] { ACHIEVE_REWARD.BOMB, ACHIEVE_REWARD.ITEM });
        // A stale continue cost, which the run start is expected to put back to 100.
        Data.costForContinue = 999;
        StartRun("item001", "item001", "item002", "item003", "item004");

        // The reset puts the final action back to FA001 even though FA002 was set, and the stage
        // ID matches the boss chosen above: boss002 gives stage002_001.
        Assert.Equal(("FA001", "bomb002", "stage002_001", 100), (Data.playerInfo.userFA, Data.playerInfo.userBomb, Data.currentStageID, Data.costForContinue));
        Assert.Empty(AchievementManager.instance.newItemIDs);
        Assert.Equal((3, 2), (Data.live, (int)Data.currentCoinPerChip));
        // The death distance is the base 0.05 multiplied by the item factors 0.8 and 0.9, which
        // gives 0.036 when checked to five places.
        Assert.Equal(0.05f * 0.8f * 0.9f, Data.distanceOfPlayerDeath, 5);
        Assert.Equal((1, -1f), ((int)Data.buttonBomb.bonusMaxBombCount, (float)Data.buttonBomb.bonusTimeCharge));
        // The charger adds the bonuses to a base of 3 bombs and 4 seconds, which gives 4 bombs and
        // 3 seconds.
        Assert.Equal((3 + 1, 4f - 1f), ((int)ButtonBombCharger.instance.maxBombCount, (float)ButtonBombCharger.instance.totalTimeCharge));
        // Owned items are used up both in memory and in the saved JSON.
        Assert.Empty(Data.userItem);
        Assert.Equal(0, Data.saveJSON.GetField("userItem").Count);
    }

    [Fact]
    public void The_god_version_starts_with_its_own_final_action()
    {
        // With the god flag set, the reset equips FA003 instead of FA001.
        Data.isGodVersion = true;
        Data.ResetPlayerEquip();
        Assert.Equal("FA003", Data.playerInfo.userFA);
    }

    [Fact]
    public void Bomb_bonuses_overwrite_while_lives_and_hit_radius_add_up()
    {
        // item005 gets a bomb bonus of 2 so that it competes with item003's bonus of 1.
        Data.item["item005"].itemBomb = 2;
        StartRun("item003", "item005", "item002", "item005");
        // item005 comes after item003, and its 2 replaces the 1 instead of summing to 3. The hit
        // radius factors multiply, with one more 0.9 than in the first test.
        Assert.Equal(2, (int)Data.buttonBomb.bonusMaxBombCount);
        Assert.Equal(0.05f * 0.8f * 0.9f * 0.9f, Data.distanceOfPlayerDeath, 5);
    }

    [Fact]
    public void Boss_patterns_fire_through_the_pool_and_move_the_boss()
    {
        StartRun();
        // The forced pattern 0 is taken and the force value is cleared back to -1.
        var action = EnterShotAction(0);
        Assert.Equal(0, action.currentPatternNumber.Value);
        Assert.Equal(-1, action.forceNextPatternNumber.Value);
        // 150 frames at 1/60 s each is 2.5 s of game time.
        Frames(150);
        Assert.True(Data.firedBulletCount > 3);
        Assert.All(Fired(), b => Assert.Equal("EnemyBullet", b.tag));
        // At least one bullet is bullet001 drawn with its red sprite.
        Assert.Contains(Fired(), b => b.bulletID == "bullet001" && b.GetComponent<SpriteRenderer>().sprite.name == "bullet_red");
        // The pattern's moves carry the boss to the left of x = -0.2.
        Assert.True(Find("Boss").transform.position.x < -0.2f);

        // Sixty unforced entries draw random patterns. The last index of the stage's pattern list
        // must appear among them, so the draw's range includes its upper end.
        var drawn = Enumerable.Range(0, 60).Select(i => EnterShotAction(-1).currentPatternNumber.Value).ToList();
        Assert.Contains(Data.stageInfo[Data.currentStageID].pattern.Count - 1, drawn);
    }

    [Fact]
    public void Enemy_shots_spawn_an_enemy_that_runs_its_own_pattern_and_goes_back_to_the_pool()
    {
        StartRun();
        // Pattern 3 spawns an enemy.
        EnterShotAction(3);
        Frames(40);
        var enemy = Data.shootingScene.GetComponentInChildren<Enemy>();
        // The enemy carries its own pattern name and sprite, and its FSM has received a move
        // event.
        Assert.Equal(("patternEnemy", "enemy_01"), (enemy.enemyPattern, enemy.GetComponent<SpriteRenderer>().sprite.name));
        Assert.Contains("move", enemy.GetComponent<PlayMakerFSM>().Fsm.events);
        // After 200 more frames the enemy is back under the pool manager and inactive, while the
        // red bullets it fired remain in the scene.
        Frames(200);
        Assert.Same(Data.poolManager, enemy.transform.parent);
        Assert.False(enemy.gameObject.activeSelf);
        Assert.Contains(Fired(), b => b.bulletProperty == BULLET_PROPERTY.RED);
    }

    [Fact]
    public void Once_the_bombs_are_used_up_the_boss_goes_mad_once_a_run_except_in_the_god_version()
    {
        StartRun();
        EnterShotAction(0);
        var charger = ButtonBombCharger.instance;
        // The bomb count is set to its maximum so that the running pattern sees the bombs as
        // spent.
        charger.currentBombCount = charger.maxBombCount;
        Frames(150);
        // The mad state shows as maxBombCount jumping to int.MaxValue, and the pattern then fires
        // bullet003.
        Assert.Equal(int.MaxValue, (int)charger.maxBombCount);
        Assert.Contains(Fired(), b => b.bulletID == "bullet003");
        // A click now only shows "!!" and leaves the maximum at int.MaxValue.
        charger.OnClick();
        Assert.Equal(("!!", int.MaxValue), (Find<TextMesh>("BalloonText").text, (int)charger.maxBombCount));

        // Deactivating, re-equipping and reactivating makes a new run within the same load. The
        // mad state is gone, the count restarts at 0, and the bonuses of bomb002 with item003
        // apply.
        Find("ShootingScene").SetActive(false);
        Data.ResetPlayerEquip();
        Data.playerInfo.userBomb = "bomb002";
        Data.userItem.Add("item003");
        Data.CalculateBuff();
        Find("ShootingScene").SetActive(true);
        Assert.Equal(("bomb002", 0, 3 + 1, 4f - 1f), (Find<Image>("ButtonBomb").sprite.name, (int)charger.currentBombCount, (int)charger.maxBombCount, (float)charger.totalTimeCharge));

        // Load clears the engine and reloads the scene. With the god flag set on the fresh run, a
        // count of 10 does not trigger the mad state and the maximum stays 3.
        Load();
        Data.isGodVersion = true;
        StartRun();
        EnterShotAction(0);
        ButtonBombCharger.instance.currentBombCount = 10;
        Frames(130);
        Assert.Equal(3, (int)ButtonBombCharger.instance.maxBombCount);
    }

    [Fact]
    public void Spiral_and_rolling_angles_advance_and_wrap_and_a_fan_spans_its_range()
    {
        StartRun();
        var action = EnterShotAction(0);
        var boss = Find("Boss");
        var bullet = Data.bullet["bullet001"];
        // A spiral with shotCount 2 places its two bullets half a turn apart, 0.5, and each call
        // turns the start by shotAngleRate 0.3.
        var spiral = new Shot { shotType = SHOT_TYPE.SPIRAL, shotCount = 2, shotAngleRate = 0.3f, shotSpeed = 0.01f };
        for (int i = 0; i < 4; i++) action.Shoot(bullet, spiral, boss, Data.bulletPrefab);
        float start = Data.shot["shot002"].shotAngle;
        // Both sides are reduced to their fractional part, so only the angle modulo one turn is
        // checked. For example, the third call gives start+0.6 and start+1.1, which is start+0.1
        // once the whole turn is dropped.
        Assert.Equal(new[] { start, start + 0.5f, start + 0.3f - 1f, start + 0.8f - 1f, start + 0.6f - 1f, start + 1.1f - 1f, start + 0.9f - 2f, start + 1.4f - 2f }
            .Select(a => a - Mathf.Floor(a)), Fired().Select(b => b.bulletAngle - Mathf.Floor(b.bulletAngle)), new Near());

        // Moving the spiral bullets out from under the shooting scene hides them from Fired, so
        // only the fan is counted next.
        foreach (var b in Fired()) b.transform.SetParent(Data.shootingScene.parent, false);
        // Five bullets centred on 0.75 across a range of 0.2 are spaced 0.2/(5-1) = 0.05 apart,
        // from 0.65 to 0.85.
        action.ShootNway(bullet, SHOT_FIRE.BULLET, Data.bulletPrefab, boss.transform, 0.75f, 0.2f, 0.01f, 5);
        Assert.Equal(new[] { 0.65f, 0.7f, 0.75f, 0.8f, 0.85f }, Fired().Select(b => b.bulletAngle), new Near());
    }

    [Fact]
    public void A_pooled_bullet_is_reused_before_a_new_one_is_made()
    {
        StartRun();
        var action = EnterShotAction(0);
        var boss = Find("Boss");
        // One bullet002 shot is fired, and after ten frames it is back in the pool.
        action.CreateShot(Data.bullet["bullet002"], SHOT_FIRE.BULLET, Data.bulletPrefab, boss.transform, 0.25f, 0f, 0.2f, 0f);
        var first = Fired().Single();
        Frames(10);
        Assert.Same(Data.poolManager, first.transform.parent);
        // The next shot reuses that pooled object. It is rewritten to bullet003's ID and GREEN
        // property and placed at the boss.
        action.CreateShot(Data.bullet["bullet003"], SHOT_FIRE.BULLET, Data.bulletPrefab, boss.transform, 0.25f, 0f, 0.2f, 0f);
        Assert.Same(first, Fired().Single());
        Assert.Equal(("bullet003", BULLET_PROPERTY.GREEN, boss.transform.position), (first.bulletID, first.bulletProperty, first.transform.position));
        // Firing with ENEMY adds no bullet under the scene, so the count stays at one.
        action.CreateShot(Data.bullet["bullet003"], SHOT_FIRE.ENEMY, Data.bulletPrefab, boss.transform, 0.25f, 0f, 0.2f, 0f);
        Assert.Single(Fired());
    }

    [Fact]
    public void Moves_go_to_a_point_the_player_the_boss_or_back_to_the_pool()
    {
        StartRun();
        var action = EnterShotAction(0);
        var enemy = new GameObject("Mover");
        enemy.transform.position = new Vector3(1f, 1f, 0f);
        // Moves are scaled by Time.deltaTime, which is fixed at 0.1 here.
        Time.deltaTime = 0.1f;
        // MOVETOPLAYER with distance 0.1 takes the object from (1, 1) to (0.9, 0.75).
        action.Move(new Move { moveType = MOVE_TYPE.MOVETOPLAYER, distance = 0.1f }, enemy, 1f);
        Assert.Equal(new Vector3(0.9f, 0.75f, 0f).ToString(), enemy.transform.position.ToString());
        // WAIT leaves the position unchanged.
        action.Move(new Move { moveType = MOVE_TYPE.WAIT }, enemy, 1f);
        Assert.Equal(new Vector3(0.9f, 0.75f, 0f).ToString(), enemy.transform.position.ToString());
        // MOVETOBOSS places the object exactly on the boss.
        action.Move(new Move { moveType = MOVE_TYPE.MOVETOBOSS }, enemy, 1f);
        Assert.Equal(Find("Boss").transform.position, enemy.transform.position);
        // Sixty steps toward (-1, 0) bring it within 0.01 of the point.
        for (int i = 0; i < 60; i++) action.Move(new Move { moveType = MOVE_TYPE.MOVETOPOINT, moveX = -1f, moveY = 0f }, enemy, 0.5f);
        Assert.True(Vector3.Distance(enemy.transform.position, new Vector3(-1f, 0f, 0f)) < 0.01f);
        // REMOVE parents the object to the pool and deactivates it.
        action.Move(new Move { moveType = MOVE_TYPE.REMOVE }, enemy, 1f);
        Assert.Same(Data.poolManager, enemy.transform.parent);
        Assert.False(enemy.activeSelf);
    }

    [Fact]
    public void Bullets_move_by_angle_and_speed_and_a_hit_sends_DEAD_unless_invincible_or_ignored()
    {
        StartRun();
        var bullet = Object.Instantiate(Data.bulletPrefab, new Vector3(-1f, -1.5f, 0f), Quaternion.identity).GetComponent<Bullet>();
        bullet.transform.localScale = Vector3.one;
        bullet.bulletSpeed = 0.1f;
        bullet.bulletProperty = BULLET_PROPERTY.RED;
        // Five frames at speed 0.1 move the bullet from x = -1 to -0.5, so the speed is applied
        // per frame, not per second.
        Frames(5);
        Assert.Equal(-0.5f, bullet.transform.position.x, 4);
        Assert.DoesNotContain("DEAD", PlayerFsm.events);
        bullet.bulletSpeed = 0f;
        // The bullet is stopped on the player and checked three times. Invincibility blocks the
        // hit, and ignoring its RED property blocks it too; only with neither set is DEAD sent.
        Data.isPlayerInvincible = true;
        (bullet.x, bullet.y) = (Player.transform.position.x, Player.transform.position.y);
        Engine.RunFrame(1f / 60f);
        Data.isPlayerInvincible = false;
        Data.ignoreBulletProperty = BULLET_PROPERTY.RED;
        Engine.RunFrame(1f / 60f);
        Assert.DoesNotContain("DEAD", PlayerFsm.events);
        Data.ignoreBulletProperty = BULLET_PROPERTY.NONE;
        Engine.RunFrame(1f / 60f);
        Assert.Contains("DEAD", PlayerFsm.events);

        // With no player object, a new bullet still moves, and no exception text reaches the
        // captured console.
        Data.playerObject = null;
        var early = Object.Instantiate(Data.bulletPrefab, new Vector3(-1f, -1.5f, 0f), Quaternion.identity).GetComponent<Bullet>();
        early.bulletSpeed = 0.1f;
        Frames(5);
        Assert.Equal(-0.5f, early.transform.position.x, 4);
        Assert.DoesNotContain("Exception", output.ToString());
    }

    [Fact]
    public void The_hit_radius_follows_the_smaller_scale_axis()
    {
        StartRun();
        // With scale (3, 0.5), a bullet 0.13 from the player hits and one 0.15 away misses. The
        // smaller axis, 0.5, sets the radius, so the 3 on x does not widen it.
        var bullet = Object.Instantiate(Data.bulletPrefab, Player.transform.position + new Vector3(0.13f, 0f, 0f), Quaternion.identity).GetComponent<Bullet>();
        bullet.transform.localScale = new Vector3(3f, 0.5f, 1f);
        Assert.True(bullet.IsHit());
        bullet.transform.position = Player.transform.position + new Vector3(0.15f, 0f, 0f);
        Assert.False(bullet.IsHit());
    }

    [Fact]
    public void A_coin_flies_to_the_player_is_collected_and_turns_back_into_its_bullet()
    {
        // Owning item004 sets the coin value that is checked below.
        StartRun("item004");
        var bullet = Object.Instantiate(Data.bulletPrefab, new Vector3(1.5f, 2f, 0f), Quaternion.identity).GetComponent<Bullet>();
        bullet.transform.SetParent(Data.shootingScene, true);
        bullet.bulletID = "bullet002";
        bullet.bulletProperty = BULLET_PROPERTY.COIN;
        bullet.GetComponent<SpriteRenderer>().sprite = Data.coinSprite;
        // After five frames the coin is still flying.
        Frames(5);
        Assert.True(bullet.gameObject.activeSelf);
        Frames(120);
        // One collected coin adds 2 to the stage count and its text.
        Assert.Equal((2, "2"), (Data.currentCoinInStage, Data.currentCoinText.text));
        Assert.Same(Data.poolManager, bullet.transform.parent);
        // The coin returns to the pool as a blue bullet with the bullet_blue sprite and on layer
        // 10.
        Assert.Equal((BULLET_PROPERTY.BLUE, "bullet_blue", 10), (bullet.bulletProperty, bullet.GetComponent<SpriteRenderer>().sprite.name, bullet.gameObject.layer));
        Assert.DoesNotContain("DEAD", PlayerFsm.events);
    }

    [Fact]
    public void Enemy_bullets_leaving_the_boundary_go_back_to_the_pool()
    {
        StartRun();
        // The boundary is resized so that a bullet starting at x = 1.7 and moving 0.01 per frame
        // crosses it within 20 frames.
        Find<BoxCollider2D>("Boundary").size = new Vector2(3.6f, 4.6f);
        Bullet Shoot(string tag)
        {
            var bullet = Object.Instantiate(Data.bulletPrefab, new Vector3(1.7f, 0f, 0f), Quaternion.identity).GetComponent<Bullet>();
            bullet.transform.SetParent(Data.shootingScene, true);
            bullet.GetComponent<SpriteRenderer>().sortingOrder = -4;
            bullet.bulletSpeed = 0.01f;
            bullet.tag = tag;
            return bullet;
        }
        var enemyBullet = Shoot("EnemyBullet");
        var other = Shoot("Untagged");
        Frames(20);
        // The EnemyBullet stops between 1.85 and 2 and goes back to the pool with sorting order 0.
        // The untagged bullet keeps flying, so only that tag is recycled.
        Assert.InRange(enemyBullet.transform.position.x, 1.85f, 2f);
        Assert.Equal((false, 0), (enemyBullet.gameObject.activeSelf, enemyBullet.GetComponent<SpriteRenderer>().sortingOrder));
        Assert.Same(Data.poolManager, enemyBullet.transform.parent);
        Assert.True(other.gameObject.activeSelf);
    }

    [Fact]
    public void The_player_moves_by_drag_and_by_keys_scaled_by_sensitivity_and_kept_inside()
    {
        StartRun();
        // A sensitivity of 2 doubles both drag and key movement.
        Data.playerInfo.controlSensitivity = 2f;
        var pad = Find<PlayerMove>("TouchPad");
        pad.OnBeginDrag(new PointerEventData { pressPosition = new Vector2(540f, 960f), pointerId = 1 });
        // A drag of (96, 192) pixels from the press point, scaled by sensitivity 2, puts the
        // player at local (0.5, -0.5).
        pad.OnDrag(new PointerEventData { position = new Vector2(636f, 1152f), pointerId = 1 });
        Assert.Equal(new Vector3(0.5f, -0.5f, 0f).ToString(), Player.transform.localPosition.ToString());
        // A drag from a different pointer ID is ignored.
        pad.OnDrag(new PointerEventData { position = new Vector2(0f, 0f), pointerId = 2 });
        Assert.Equal(new Vector3(0.5f, -0.5f, 0f).ToString(), Player.transform.localPosition.ToString());
        // A key vector of -0.5 on x moves the player by -1, twice the vector.
        pad.OnMove(new AxisEventData { moveVector = new Vector2(-0.5f, 0f) });
        Assert.Equal(new Vector3(-0.5f, -0.5f, 0f).ToString(), Player.transform.localPosition.ToString());
        // A y vector of -5 would reach -10.5, but the position is held at -2.
        pad.OnMove(new AxisEventData { moveVector = new Vector2(0f, -5f) });
        Assert.Equal(new Vector3(-0.5f, -2f, 0f).ToString(), Player.transform.localPosition.ToString());

        // On mobile, ResetPressPosition takes the touch whose fingerId matches the pointer that
        // began the drag: finger 3 at (700, 900), not the first touch.
        Application.isMobilePlatform = true;
        Input.touches = new[] { new Touch { fingerId = 0, position = new Vector2(100f, 100f) }, new Touch { fingerId = 3, position = new Vector2(700f, 900f) } };
        pad.OnBeginDrag(new PointerEventData { pressPosition = new Vector2(540f, 960f), pointerId = 3 });
        pad.ResetPressPosition();
        Assert.Equal(new Vector2(700f, 900f), pad.pressPosition);
    }

    [Fact]
    public void The_bomb_charges_fires_through_its_controller_counts_down_and_charges_longer()
    {
        StartRun();
        var button = Find<Button>("ButtonBomb");
        var image = Find<Image>("ButtonBomb");
        var controller = Find<PlayMakerFSM>("BombController").Fsm;
        // After 1.5 s the button is half filled and still not usable; it is ready about 1.6 s
        // later.
        Frames(90);
        Assert.Equal((0.5f, false), ((float)System.Math.Round(image.fillAmount, 1), button.interactable));
        Frames(95);
        Assert.True(button.interactable);
        Assert.True(Find("BombChargedEffect").activeSelf);
        var charger = Find<ButtonBombCharger>("ButtonBomb");
        // Each use follows a 400-frame recharge. The balloon shows the bombs left, 2 and then 1,
        // and "!!" in red when none remain.
        for (int left = 2; left >= 0; left--)
        {
            Frames(400);
            charger.OnPointerDown(new PointerEventData());
            Assert.Equal(left == 0 ? "!!" : left.ToString(), Find<TextMesh>("BalloonText").text);
        }
        Assert.Equal(Color.red.ToString(), Find<TextMesh>("BalloonText").color.ToString());
        // Each use sends the bomb's ID to the controller FSM and sets its bombTime and effect
        // object. After three uses the charge time reads 6.
        Assert.Equal(new[] { "bomb001", "bomb001", "bomb001" }, controller.events);
        Assert.Equal(2f, controller.GetFsmFloat("bombTime").Value);
        Assert.Same(Find("BombController").transform.Find("bomb001").gameObject, controller.GetFsmGameObject("bombEffect").Value);
        Assert.Equal(3f + 3f, (float)charger.totalTimeCharge);
        Assert.False(Find("BombChargedEffect").activeSelf);
        // A press with nothing charged sends no further event.
        charger.OnPointerDown(new PointerEventData());
        Assert.Equal(3, controller.events.Count);
    }

    [Fact]
    public void The_final_action_charges_over_its_cooltime_and_fires_through_the_final_attack_FSM()
    {
        StartRun();
        var charger = Find<ButtonFACharger>("ButtonFinalAttack");
        var controller = Find<PlayMakerFSM>("FinalAttackController").Fsm;
        // At 2.5 s the final action is not ready, and a press sends nothing.
        Frames(150);
        Assert.False(Find<Button>("ButtonFinalAttack").interactable);
        charger.OnPointerDown(new PointerEventData());
        Assert.Empty(controller.events);
        // After 310 frames in all, about 5.2 s, the charge effect shows. A press then sends FA001
        // and empties the fill.
        Frames(160);
        Assert.True(Find("ChargedEffect").activeSelf);
        charger.OnPointerDown(new PointerEventData());
        Assert.Equal(new[] { "FA001" }, controller.events);
        Assert.Equal((0f, false), (Find<Image>("ButtonFinalAttack").fillAmount, Find("ChargedEffect").activeSelf));
    }

    [Fact]
    public void The_HUD_lays_out_from_the_settings_and_shows_gold_and_remaining_lives()
    {
        // Panel setting 3 and button setting 2 give the attack panel pivot (1, 1) and the bomb
        // button pivot (1, 0).
        Data.playerInfo.panelPosition = 3;
        Data.playerInfo.buttonPosition = 2;
        StartRun("item001", "item001");
        var attack = (RectTransform)Find("PanelAttackButton").transform;
        Assert.Equal((Vector2.one, new Vector2(-50f, -80f), new Vector2(540f, 250f)), (attack.pivot, attack.anchoredPosition, attack.sizeDelta));
        Assert.Equal(new Vector2(1f, 0f), ((RectTransform)Find("ButtonBomb").transform).pivot);
        var lives = Find<RawImage>("IconPlayerRemain");
        // The lives icon is tiled through its uvRect width, here 2 across 64 units.
        Assert.Equal((64f, 2f), (lives.rectTransform.sizeDelta.x, lives.uvRect.width));
        Data.playerInfo.userGold = 345;
        // RefreshButton reads userGold into the coin text.
        Find<PanelCoin>("PanelCoin").RefreshButton();
        Assert.Equal("345", Find<Text>("CoinText").text);
    }

    /// <summary>
    /// Compares floats within 1e-4. The hash is constant so that near values, which would otherwise
    /// hash differently, are still matched by Equals alone.
    /// </summary>
    class Near : System.Collections.Generic.IEqualityComparer<float>
    {
        public bool Equals(float a, float b) => System.Math.Abs(a - b) < 1e-4;
        public int GetHashCode(float f) => 0;
    }
}
