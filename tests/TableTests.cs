/*
 * Checks the DataManager CSV readers against small tables written by each test. Read points
 * Engine.resourcesRoot at a CSV folder inside the test's save folder, writes one table, runs the
 * reader and restores the previous root even if the reader throws, so later loads find the scene's
 * own tables. Each test clears its target dictionary first so that only its own rows are present;
 * the stage test first checks the scene's real tables before reading its own.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The readers' rules that boot rests on, each read from a table of the test's own.</summary>
public class TableTests : SceneTest
{
    void Read(string table, string csv, Action reader)
    {
        var root = Engine.resourcesRoot;
        Engine.resourcesRoot = Path.Combine(save, "Resources");
        Directory.CreateDirectory(Path.Combine(Engine.resourcesRoot, "CSV"));
        File.WriteAllText(Path.Combine(Engine.resourcesRoot, "CSV", table + ".csv"), csv);
        // The finally restores the root, so a failing reader does not leave later Resources loads
        // pointing at this folder.
        try { reader(); } finally { Engine.resourcesRoot = root; }
    }

    [Fact]
    public void A_pattern_row_stops_at_its_first_empty_cell()
    {
        Data.patterns.Clear();
        // The second shot cell is empty, so the row ends there: move002 and 2 after it are dropped
        // even though they are filled.
        Read("Patterns", "index,patternID,wholeShot1,wholeMove1,wholeTime1,wholeShot2,wholeMove2,wholeTime2\n1,p1,shot001,move001,1.5,,move002,2\n", Data.GetPatternsFromCSV);
        var pattern = Data.patterns["p1"];
        Assert.Equal(new[] { "shot001" }, pattern.patternShot);
        Assert.Equal(new[] { "move001" }, pattern.patternMove);
        Assert.Equal(new[] { 1.5f }, pattern.patternTime);
    }

    [Fact]
    public void Shot_and_move_types_are_read_in_upper_and_lower_case()
    {
        Data.shot.Clear();
        // Enum names match in either case, and an empty type gives NOSHOT. isTarget reads "true"
        // as true and "yes" as false.
        Read("Shot", "index,shotID,shotType,shotFire,isTarget\n1,a,SPIRAL,ENEMY,true\n2,b,rollingnway,bullet,yes\n3,c,,BULLET,TRUE\n", Data.GetShotFromCSV);
        Assert.Equal((SHOT_TYPE.SPIRAL, SHOT_FIRE.ENEMY, true), (Data.shot["a"].shotType, Data.shot["a"].shotFire, Data.shot["a"].isTarget));
        Assert.Equal((SHOT_TYPE.ROLLINGNWAY, SHOT_FIRE.BULLET, false), (Data.shot["b"].shotType, Data.shot["b"].shotFire, Data.shot["b"].isTarget));
        Assert.Equal(SHOT_TYPE.NOSHOT, Data.shot["c"].shotType);

        Data.move.Clear();
        // An empty moveX cell does not stop the row from being read.
        Read("Move", "index,moveID,moveType,moveX\n1,a,movetoplayer,1.5\n2,b,REMOVE,\n", Data.GetMoveFromCSV);
        Assert.Equal((MOVE_TYPE.MOVETOPLAYER, 1.5f), (Data.move["a"].moveType, Data.move["a"].moveX));
        Assert.Equal(MOVE_TYPE.REMOVE, Data.move["b"].moveType);
    }

    [Fact]
    public void Unlock_and_god_flags_are_set_only_by_1()
    {
        Data.finalAction.Clear();
        // Only "1" sets the flags, not "true", and empty cooltime and price cells read as 0.
        Read("FinalAction", "index,faID,isUnlock,isGod,cooltime,priceGold\n1,a,1,1,,\n2,b,true,0,2.5,30\n3,c,,,,\n", Data.GetFinalActionFromCSV);
        Assert.True(Data.finalAction["a"].isUnlock && Data.finalAction["a"].isGod);
        Assert.False(Data.finalAction["b"].isUnlock || Data.finalAction["b"].isGod || Data.finalAction["c"].isUnlock);
        Assert.Equal((2.5f, 30), (Data.finalAction["b"].coolTime, Data.finalAction["b"].priceGold));
        Assert.Equal((0f, 0), (Data.finalAction["c"].coolTime, Data.finalAction["c"].priceGold));
    }

    [Fact]
    public void Bullet_properties_are_the_upper_case_names_and_anything_else_is_other()
    {
        Data.bullet.Clear();
        // Property names match only in upper case, so lower-case red falls to OTHER. The image
        // column loads the sprite of that name.
        Read("Bullet", "index,bulletID,bulletImage,bulletProperty\n1,a,bullet_red,RED\n2,b,,BLUE\n3,c,,GREEN\n4,d,,red\n", Data.GetBulletFromCSV);
        Assert.Equal(new[] { BULLET_PROPERTY.RED, BULLET_PROPERTY.BLUE, BULLET_PROPERTY.GREEN, BULLET_PROPERTY.OTHER },
            new[] { "a", "b", "c", "d" }.Select(id => Data.bullet[id].bulletProperty));
        Assert.Equal("bullet_red", Data.bullet["a"].bulletImage.name);
        // Reading bullets adds no Bullet component to the data manager.
        Assert.Null(Data.GetComponent<Bullet>());
    }

    [Fact]
    public void Stages_share_the_pattern_objects_of_the_pattern_table()
    {
        // Stages hold the very pattern objects of the pattern table rather than copies, and
        // different stages share them.
        var first = Data.stageInfo["stage001_001"].pattern;
        Assert.Equal(4, first.Count);
        Assert.Same(Data.patterns["pattern001"], first[0]);
        Assert.Same(first[0], Data.stageInfo["stage001_002"].pattern[0]);

        Data.stageInfo.Clear();
        // Pattern columns resolve to Data.patterns entries in column order.
        Read("StageInfo", "index,stageID,pattern1,pattern2,pattern3\n1,s,pattern001,pattern002,pattern003\n", Data.GetStageInfoFromCSV);
        Assert.Equal(new[] { "pattern001", "pattern002", "pattern003" }.Select(id => Data.patterns[id]), Data.stageInfo["s"].pattern);
    }

    [Fact]
    public void A_missing_table_logs_TextAsset_Not_Found()
    {
        // A missing resource gives a null asset, for which the reader returns null and logs
        // "TextAsset Not Found".
        Assert.Null(Data.GetTableFromCSV((TextAsset)Resources.Load("CSV/NoSuchTable")));
        Assert.Contains("TextAsset Not Found", output.ToString());
    }
}
