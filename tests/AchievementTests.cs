/*
 * Drives achievement checks, the achievement panel and the result panel inside a SceneTest scene,
 * then compares completion lists, gold, unlocked items, save fields and UI text with expected
 * values. The helpers Clear and Fail record repeated clears or failures of one stage: each sets
 * Data's current stage, then calls Data's clear or fail step once per pass. Each test then calls
 * AchievementManager.CheckAchievements or opens a panel and checks ids, counts and strings. Ids
 * sorts the ids, so list order never affects a comparison.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AchievementTests : SceneTest
{
    static AchievementManager Manager => AchievementManager.instance;
    static string[] Ids(System.Collections.Generic.List<Achievement> list) => list.Select(a => a.achieveID).OrderBy(id => id).ToArray();

    /// <summary>
    /// Each pass sets the clear time and the coins before SetClearedStage, so every clear in the
    /// loop is recorded with the same values: 100 seconds and 12 coins unless the caller gives
    /// others.
    /// </summary>
    static void Clear(string stage, int times, float time = 100f, int coins = 12)
    {
        Data.currentStageID = stage;
        for (int i = 0; i < times; i++) { Data.currentClearTime = time; Data.currentCoinInStage = coins; Data.SetClearedStage(); }
    }

    static void Fail(string stage, int times)
    {
        Data.currentStageID = stage;
        for (int i = 0; i < times; i++) Data.SetFailedStage();
    }

    [Fact]
    public void Records_complete_achievements_grant_rewards_once_and_show_one_popup_per_unlock()
    {
        Clear("stage001_001", 3);
        Manager.CheckAchievements();
        Assert.Equal(new[] { "ach001", "ach002", "ach003", "ach004", "ach005", "ach006" }, Ids(Manager.achievement_complete));
        Assert.Equal(new[] { "ach007", "ach008", "ach009" }, Ids(Manager.achievement));
        // Three gold rewards are expected, 150 in all, added to the player's gold once; the result
        // screen test shows the same sum as 3X50=150.
        Assert.Equal((150, 3, 150), (Manager.rewardGold, Manager.rewardGoldCount, Data.playerInfo.userGold));
        Assert.True(Data.finalAction["FA004"].isUnlock && Data.bomb["bomb003"].isUnlock && Data.item["item005"].isUnlock);
        Assert.Equal(6, Data.saveJSON.GetField("achievementCompleted").Count);
        Assert.True(Data.saveJSON.GetField("achievementProgress").HasField("ach009"));

        var panel = Find("PanelNewItem");
        // Each unlocked item gets its own popup, in this order. Hiding the panel and running one
        // frame is expected to show the next one, and after the third the panel stays hidden.
        foreach (var (id, title) in new[] { ("FA004", "newWeapon"), ("bomb003", "newBomb"), ("item005", "newItem") })
        {
            Assert.True(panel.activeSelf);
            Assert.Equal((id, Data.terms[title].text_e, Data.names[id].text_e),
                (Find<Image>("NewItemIcon").sprite.name, Find<Text>("TextNewItemTitle").text, Find<Text>("TextNewItem").text));
            panel.SetActive(false);
            Frames(1);
        }
        Assert.False(panel.activeSelf);

        // After Load, a second check must not pay the gold again, queue the items again or write
        // FA004 into the save twice.
        Load();
        Manager.CheckAchievements();
        Assert.Equal((150, 0), (Data.playerInfo.userGold, Manager.rewardGold));
        Assert.Empty(Manager.newItemIDs);
        Assert.Equal(1, Data.saveJSON.GetField("unlockedItem").GetField("finalAction").list.Count(f => f.str == "FA004"));
    }

    [Fact]
    public void Fail_goals_count_fails_and_success_goals_need_a_clear()
    {
        // One failure of stage001_001 and two of stage002_001: ach007 is expected to complete,
        // ach009 to count 2, and ach001 to stay at 0 without a clear.
        Fail("stage001_001", 1);
        Fail("stage002_001", 2);
        Manager.CheckAchievements();
        Assert.Equal(new[] { "ach007" }, Ids(Manager.achievement_complete));
        Assert.Equal(2, Manager.achievement.Single(a => a.achieveID == "ach009").currentValue);
        Assert.Equal(0, Manager.achievement.Single(a => a.achieveID == "ach001").currentValue);
    }

    [Fact]
    public void Time_and_coin_goals_fill_to_max_once_met()
    {
        // With both maxima lowered to 5, a 90-second clear with 4 coins is expected to complete
        // ach005 at 5 and leave ach006 open at 0.
        Manager.achievement.Single(a => a.achieveID == "ach005").maxValue = 5;
        Manager.achievement.Single(a => a.achieveID == "ach006").maxValue = 5;
        Clear("stage001_001", 1, 90f, 4);
        Manager.CheckAchievements();
        Assert.Equal(5, Manager.achievement_complete.Single(a => a.achieveID == "ach005").currentValue);
        var coins = Manager.achievement.Single(a => a.achieveID == "ach006");
        Assert.False(coins.isCompleted);
        Assert.Equal(0, coins.currentValue);
    }

    [Fact]
    public void A_reward_already_in_the_save_is_not_unlocked_twice()
    {
        // bomb003 is already in the save's unlocked list before the clear. The reward still
        // unlocks it, but it must not show as new or be listed twice.
        Data.saveJSON.GetField("unlockedItem").GetField("bomb").Add("bomb003");
        Clear("stage001_001", 1);
        Manager.CheckAchievements();
        Assert.True(Data.bomb["bomb003"].isUnlock);
        Assert.DoesNotContain("bomb003", Manager.newItemIDs);
        Assert.Equal(1, Data.saveJSON.GetField("unlockedItem").GetField("bomb").list.Count(b => b.str == "bomb003"));
    }

    [Fact]
    public void A_saved_completed_achievement_moves_to_the_complete_list()
    {
        // A saved completion list naming ach009 is expected to move it to the complete list at 3,
        // flagged done, and to drop its progress entry.
        var saved = new Fungus.JSONObject(Fungus.JSONObject.Type.ARRAY);
        saved.Add("ach009");
        Data.saveJSON.SetField("achievementCompleted", saved);
        Manager.CheckAchievements();
        var done = Manager.achievement_complete.Single();
        Assert.Equal(("ach009", 3, true), (done.achieveID, done.currentValue, done.isCompleted));
        Assert.False(Data.saveJSON.GetField("achievementProgress").HasField("ach009"));
    }

    [Fact]
    public void The_achievement_panel_lists_incomplete_and_complete_on_recycled_rows()
    {
        Clear("stage001_001", 1);
        var panel = Find<PanelAchievement>("PanelAchievement");
        panel.Open();
        var rows = panel.buttonAchievement;
        // Five rows show the four open achievements, and the fifth repeats ach002. The first row
        // reads 1 of 3 with no reward count; the second shows a gold reward of 50.
        Assert.Equal(new[] { "ach002", "ach007", "ach008", "ach009", "ach002" }, rows.Select(r => r.currentAchieveID));
        Assert.Equal((Data.names["ach002"].text_e, "FA004", "1 / 3", 1f / 3f, ""),
            (rows[0].textTitle.text, rows[0].iconReward.sprite.name, rows[0].textProgress.text, rows[0].sliderProgress.value, rows[0].textRewardCount.text));
        Assert.Equal(("cash001", "50", "boss003"), (rows[1].iconReward.sprite.name, rows[1].textRewardCount.text, rows[2].iconReward.sprite.name));

        // Moving the grid up by 360 and firing the scroll handler is expected to shift the rows by
        // one entry, to top index 1, while the last row object stays the same.
        panel.grid.anchoredPosition = new Vector2(0f, 360f);
        panel.OnValueChanged(Vector2.zero);
        Assert.Equal(1, panel.topIndex);
        Assert.Equal(new[] { "ach007", "ach008", "ach009", "ach002", "ach007" }, panel.buttonAchievement.Select(r => r.currentAchieveID));
        Assert.Same(rows.Last(), panel.buttonAchievement.Last());

        panel.ShowCompleteList();
        Assert.Equal(5, panel.buttonAchievement.Count(r => r.gameObject.activeSelf));
        panel.buttonAchievement.ForEach(r => r.gameObject.SetActive(true));
        // With the complete list cut to two entries, Refresh must hide the spare rows and show a
        // full bar reading 1 / 1.
        Manager.achievement_complete.RemoveRange(2, 3);
        panel.Refresh();
        Assert.Equal(2, panel.buttonAchievement.Count(r => r.gameObject.activeSelf));
        Assert.Equal(("1 / 1", 1f), (panel.buttonAchievement[0].textProgress.text, panel.buttonAchievement[0].sliderProgress.value));
        panel.Close();
        Assert.False(Find("PanelAchievement").activeSelf);

        // These clears and failures leave only ach002 and ach007 open, so the five rows alternate
        // between them.
        Clear("stage001_002", 1);
        Fail("stage002_001", 3);
        panel.Open();
        Assert.Equal(new[] { "ach002", "ach007", "ach002", "ach007", "ach002" }, panel.buttonAchievement.Select(r => r.currentAchieveID));

        // After a scroll to 720 and a close and reopen, a scroll of 360 is again expected to give
        // top index 1.
        panel.grid.anchoredPosition = new Vector2(0f, 720f);
        panel.OnValueChanged(Vector2.zero);
        panel.Close();
        panel.Open();
        panel.grid.anchoredPosition = new Vector2(0f, 360f);
        panel.OnValueChanged(Vector2.zero);
        Assert.Equal(1, panel.topIndex);
    }

    [Fact]
    public void Reopened_rows_of_completed_entries_stay_quiet_and_hide_once_nothing_is_pending()
    {
        var panel = Find<PanelAchievement>("PanelAchievement");
        Data.currentStageID = "stage001_001";
        Data.SetFailedStage();
        panel.Open();
        panel.ShowCompleteList();
        panel.Close();
        Frames(1);
        Clear("stage001_001", 1);
        panel.Open();
        Assert.Equal(new[] { "ach002", "ach008", "ach009", "ach002", "ach008" }, panel.buttonAchievement.Select(r => r.currentAchieveID));
        Assert.False(Data.backKeyManager.gameObject.activeSelf);

        panel.Close();
        Clear("stage001_001", 2);
        Clear("stage001_002", 1);
        Fail("stage002_001", 3);
        panel.Open();
        // Once every achievement is complete, the open list is empty and every row is hidden,
        // while the complete list still fills five rows.
        Assert.Empty(Manager.achievement);
        Assert.DoesNotContain(panel.buttonAchievement, r => r.gameObject.activeSelf);
        panel.ShowCompleteList();
        Assert.Equal(5, panel.buttonAchievement.Count(r => r.gameObject.activeSelf));
        // Engine.Call logs an exception thrown inside a message and goes on, so such a failure
        // would show only as logged text, which this check looks for.
        Assert.DoesNotContain("Exception", output.ToString());
    }

    [Fact]
    public void The_result_screen_shows_time_equipment_coins_and_achievement_gold()
    {
        // 95.5 seconds is expected to show as 01:35.50, and 12 stage coins plus 150 achievement
        // gold make 162.
        Clear("stage001_001", 1, 95.5f);
        Data.totalClearTime = 95.5f;
        Data.currentCoinInStage = 12;
        Data.CalculateCoinsInStage();
        var result = PanelResult.instance;
        result.Refresh();
        string Text(string name) => Find<Text>(name).text;
        Assert.Equal(("01:35.50", Data.names["dress001_001"].text_e, Data.names["FA001"].text_e, Data.names["bomb001"].text_e),
            (Text("TextResultTime"), Text("TextResultCloth"), Text("TextResultFA"), Text("TextResultBomb")));
        Assert.Equal(("12", "3X50=150", "162", 0), (Text("TextResultGetBanana"), Text("TextResultAchievement"), Text("TextResultBananaResult"), result.resultCurrentCoin));

        // After the panel is hidden and shown again, a zero time and an empty stage id are
        // expected to switch the texts to the fail and game-clear terms.
        Find("PanelResult").SetActive(false);
        Find("PanelResult").SetActive(true);
        Data.totalClearTime = 0f;
        Data.currentStageID = string.Empty;
        result.Refresh();
        Assert.Equal((Data.terms["stageFail"].text_e, Data.terms["gameClear"].text_e), (Text("TextResultTime"), Text("TextResultCloth")));

        result.ShowAchievementsUI();
        result.ShowLeaderboardUI();
        Assert.Contains("achievements screen", output.ToString());
        Assert.Contains("leaderboard screen", output.ToString());
    }
}
