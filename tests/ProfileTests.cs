/*
 * Covers save.json under the test save folder. It checks what a first boot writes, and how player
 * fields, owned items, unlocks and per-stage clear and fail records round-trip through
 * SetPlayerDataToJson, SaveMergedJSON and a reload. It also checks how reading a save merges with
 * what is already in memory. One test runs the game as a separate dotnet process driven by console
 * commands, to check that quitting saves.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Fungus;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

public class ProfileTests : SceneTest
{
    string SaveFile => Path.Combine(save, "save.json");

    [Fact]
    public void A_first_boot_writes_a_new_player_and_the_next_boot_reads_the_profile_back()
    {
        var first = new JSONObject(File.ReadAllText(SaveFile)).GetField("playerInfo");
        Assert.StartsWith("user", first.GetField("userID").str);
        // A fresh player starts with FA001, bomb001 and no gold.
        Assert.Equal(("FA001", "bomb001", 0L), (first.GetField("userFA").str, first.GetField("userBomb").str, first.GetField("userGold").i));

        Data.playerInfo.userGold = 777;
        Data.playerInfo.userFA = "FA002";
        Data.playerInfo.enableSE = false;
        Data.playerInfo.controlSensitivity = 1.5f;
        Data.playerInfo.buttonPosition = 2;
        Data.userItem.Add("item002");
        // FA004 is unlocked by writing straight into the save JSON, so its isUnlock after the
        // reload can only come from the file.
        Data.saveJSON.GetField("unlockedItem").GetField("finalAction").Add("FA004");
        Data.SetPlayerDataToJson();

        Load();
        Assert.Equal((777, "FA002", false, 1.5f, 2), (Data.playerInfo.userGold, Data.playerInfo.userFA, Data.playerInfo.enableSE,
            Data.playerInfo.controlSensitivity, Data.playerInfo.buttonPosition));
        Assert.Equal(777, Data.totalCoin);
        Assert.Equal(new[] { "item002" }, Data.userItem);
        Assert.True(Data.finalAction["FA004"].isUnlock);
        Assert.False(Data.bossInfo["boss003"].isUnlock);

        Data.SetPlayerDataToJson();
        float counted = Data.playerInfo.totalPlaytime;
        // The first save sets the baseline. The 120 frames must then add exactly 2 seconds of
        // playtime, so each stepped frame counts as 1/60 s.
        Frames(120);
        Data.SetPlayerDataToJson();
        Assert.Equal(counted + 2f, Data.playerInfo.totalPlaytime, 2);
    }

    [Fact]
    public void Quitting_the_start_saves_before_the_process_ends()
    {
        // The test assembly is started as its own process, with the save folder as argument and
        // console commands fed on standard input.
        var start = new ProcessStartInfo("dotnet", new[] { typeof(Scene).Assembly.Location, save }) { RedirectStandardInput = true, RedirectStandardOutput = true };
        using (var process = Process.Start(start))
        {
            process.StandardInput.WriteLine("DataManager totalCoin 500");
            // After setting 500 coins and buying item003, the save must show 300 gold, so item003
            // costs 200.
            process.StandardInput.WriteLine("Buyitem003 Purchase");
            process.StandardInput.WriteLine("quit");
            // Standard output is read to the end before waiting, so a full output pipe cannot
            // block the child and hang WaitForExit.
            process.StandardOutput.ReadToEnd();
            process.WaitForExit();
        }
        var saved = new JSONObject(File.ReadAllText(SaveFile));
        Assert.Equal(("item003", 300L), (saved.GetField("userItem")[0].str, saved.GetField("playerInfo").GetField("userGold").i));
    }

    [Fact]
    public void A_new_player_made_in_game_replaces_the_save()
    {
        Data.userItem.Add("item001");
        Data.SetPlayerDataToJson();
        Data.MakeNewPlayer();
        var saved = new JSONObject(File.ReadAllText(SaveFile));
        // Only playerInfo is left in the file; the item saved just before is gone.
        Assert.Equal(new List<string> { "playerInfo" }, saved.keys);
        Assert.Equal("BananaMan", saved.GetField("playerInfo").GetField("userName").str);
    }

    [Fact]
    public void Stage_end_records_clears_fails_and_coins_and_reads_them_back_after_a_reload()
    {
        Data.currentStageID = "stage001_001";
        Data.currentClearTime = 42.5f;
        Data.currentCoinInStage = 30;
        Data.SetClearedStage();
        Data.currentStageID = "stage002_001";
        Data.SetFailedStage();
        Data.SetFailedStage();
        // The 30 stage coins move into the gold and the result panel, and the stage counter drops
        // to 0, as the next assert checks.
        Data.CalculateCoinsInStage();
        Data.SendPlayerDeadEvent();
        Data.SaveMergedJSON();
        Assert.Equal((30, 30, 0), (Data.playerInfo.userGold, PanelResult.instance.resultCurrentCoin, Data.currentCoinInStage));
        Assert.EndsWith(".dead", Analytics.sent[^1].name);
        Assert.Contains("Stage : ", (string)Analytics.sent[^1].data["playerInfo"]);

        Load();
        var clear = Data.stageClearInfo["stage001_001"];
        // The clear keeps its time and coins and counts once under the equipped FA001 and bomb001.
        Assert.Equal((1, 42.5f, 30, 1, 1), (clear.clearCount, clear.bestClearTime, clear.clearGold, clear.clearedFA["FA001"], clear.clearedBomb["bomb001"]));
        Assert.Equal(2, Data.failedStage["stage002_001"]);
        // Failing counts fails only and creates no clear record.
        Assert.False(Data.stageClearInfo.ContainsKey("stage002_001"));
    }

    [Fact]
    public void A_second_clear_keeps_the_better_time_and_gold_and_counts_per_equipment()
    {
        Data.currentStageID = "stage001_001";
        void Clear(float time, int coins, string fa) { Data.currentClearTime = time; Data.currentCoinInStage = coins; Data.playerInfo.userFA = fa; Data.SetClearedStage(); }
        Clear(50f, 20, "FA001");
        Clear(40f, 10, "FA002");
        Clear(60f, 35, "FA002");
        var clear = Data.stageClearInfo["stage001_001"];
        // Over three clears the best time is the lowest (40) and clearGold the highest (35), not
        // the last value or the sum.
        Assert.Equal((3, 40f, 35), (clear.clearCount, clear.bestClearTime, clear.clearGold));
        // Counts are kept per equipment: FA001 once, FA002 twice, and bomb001 all three times,
        // since the bomb never changed.
        Assert.Equal((1, 2, 3), (clear.clearedFA["FA001"], clear.clearedFA["FA002"], clear.clearedBomb["bomb001"]));
    }

    [Fact]
    public void An_unbeaten_stage_keeps_an_infinite_best_time_through_the_save()
    {
        Data.currentStageID = "stage001_002";
        // No clear time is set, so the best time stays at positive infinity; JSON numbers cannot
        // hold infinity, which is what the round trip checks.
        Data.SetClearedStage();
        Data.SaveMergedJSON();
        Load();
        Assert.Equal(float.PositiveInfinity, Data.stageClearInfo["stage001_002"].bestClearTime);
    }

    [Fact]
    public void Saved_clears_overwrite_the_ones_in_memory_and_add_the_missing_ones()
    {
        Data.currentStageID = "stage001_001";
        Data.SetClearedStage();
        Data.stageClearInfo.Clear();
        Data.stageClearInfo["stage001_001"] = new StageClearInfo { clearCount = 9 };
        Data.stageClearInfo["stage001_003"] = new StageClearInfo { clearCount = 4 };
        // Reading merges by stage ID: a saved stage replaces the entry in memory (9 becomes 1,
        // with its FA count), and an entry absent from the save stays (4).
        Data.GetClearedStage();
        Assert.Equal(1, Data.stageClearInfo["stage001_001"].clearCount);
        Assert.Equal(1, Data.stageClearInfo["stage001_001"].clearedFA["FA001"]);
        Assert.Equal(4, Data.stageClearInfo["stage001_003"].clearCount);
    }

    [Fact]
    public void A_save_without_control_sensitivity_keeps_the_current_value()
    {
        Data.playerInfo.controlSensitivity = 2f;
        // The save has no controlSensitivity, so the value in memory must be kept.
        Data.GetPlayerDataFromJson();
        Assert.Equal(2f, Data.playerInfo.controlSensitivity);
    }

    [Fact]
    public void Owned_items_round_trip_as_a_list()
    {
        Data.userItem.AddRange(new[] { "item001", "item003" });
        Data.SetUserItem();
        // The list is written as a JSON array and read back in the same order.
        Assert.Equal(JSONObject.Type.ARRAY, Data.saveJSON.GetField("userItem").type);
        Data.userItem.Clear();
        Data.GetUserItem();
        Assert.Equal(new[] { "item001", "item003" }, Data.userItem);
    }
}
