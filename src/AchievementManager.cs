/*
 * Loads achievement definitions from a CSV resource, checks them against the stage results held by
 * DataManager, grants their rewards and writes progress back into DataManager's save JSON.
 * GetAchievementFromCSV fills the pending list once in Awake. Each CheckAchievements call reloads
 * saved progress, moves entries already saved as completed, runs CheckAchievement on every pending
 * entry, adds gold, saves, and queues newly unlocked items. The ShowNewItemDialog coroutine then
 * shows those items one at a time. The two achievement lists are shared state that the row buttons
 * read directly.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Fungus;

public class AchievementManager : MonoBehaviour
{
    /// <summary>
    /// Cached singleton; Unity's bool conversion makes the getter treat a destroyed instance as
    /// missing.
    /// </summary>
    private static AchievementManager _instance = null;

    /// <summary>
    /// Returns the cached instance, else the first one found in the scene, else a new GameObject
    /// parented under DataManager's transform, so the first access needs DataManager.instance to
    /// exist.
    /// </summary>
    public static AchievementManager instance
    {
        get
        {
            if(!_instance)
            {
                _instance = FindObjectOfType<AchievementManager>();
                if(!_instance)
                {
                    GameObject gameObj = new GameObject("AchievementManager");
                    gameObj.transform.SetParent(DataManager.instance.transform);
                    _instance = gameObj.AddComponent<AchievementManager>();
                }
            }
            return _instance;
        }
    }
    // Public

    public int rewardGoldCount;
    /// <summary>
    /// Together with rewardGoldCount, this is the gold total and the number of gold-reward
    /// completions in the current CheckAchievements pass; both are reset at its start, and the
    /// total is added to the player's gold at its end.
    /// </summary>
    public int rewardGold;
    /// <summary>
    /// Popup used by ShowNewItemDialog; the coroutine waits for it to become inactive before
    /// showing the next item.
    /// </summary>
    public GameObject panelNewItem;
    public Image newItemIcon;
    public Text textNewItemTitle;
    public Text textNewItem;
    /// <summary>
    /// Working copies of saved progress (an object keyed by achieveID, each holding currentValue)
    /// and of the completed list (achieveIDs); CheckAchievements replaces them with the saved
    /// fields when those exist.
    /// </summary>
    public JSONObject achievementProgressJSON = new JSONObject(JSONObject.Type.OBJECT);
    public JSONObject achievementCompletedJSON = new JSONObject(JSONObject.Type.OBJECT);
    /// <summary>
    /// Parallel lists filled by CheckAchievement for rewards newly recorded as unlocked: entry k of
    /// newItemIDs, newItemNames and newItemType describes the same item.
    /// </summary>
    public List<string> newItemIDs;
    public List<ACHIEVE_REWARD> newItemType;

    /// <summary>
    /// Pending definitions loaded from CSV; CheckAchievements removes finished ones and adds them
    /// to achievement_complete, so each definition sits in exactly one of the two lists.
    /// </summary>
    public List<Achievement> achievement = new List<Achievement>();
    public List<Achievement> achievement_complete = new List<Achievement>();
    
    List<string> newItemNames;

    TextAsset tempTextAsset;
    string[][] csvTable;
    /// <summary>
    /// Definitions are read only here; calling GetAchievementFromCSV again would append a second
    /// copy of every row.
    /// </summary>
    public void Awake()
    {
        GetAchievementFromCSV();
        newItemIDs = new List<string>();
        newItemNames = new List<string>();
        newItemType = new List<ACHIEVE_REWARD>();
    }

    /// <summary>
    /// GetClearedStage and GetFailedStage are called first because CheckAchievement reads
    /// stageClearInfo and failedStage for every entry.
    /// </summary>
    public void CheckAchievements()
    {
        rewardGold = 0;
        rewardGoldCount = 0;
        DataManager.instance.GetClearedStage();
        DataManager.instance.GetFailedStage();
        // The reward lists are emptied at the start of each pass, not after the dialog, so the
        // previous pass's IDs and types stay until the next call.
        newItemIDs.Clear();
        newItemNames.Clear();
        newItemType.Clear();
        // If the save has no such field, the JSON already in memory is kept.
        if (DataManager.instance.saveJSON.HasField("achievementProgress"))
        {
            achievementProgressJSON = DataManager.instance.saveJSON.GetField("achievementProgress");
        }
        if (DataManager.instance.saveJSON.HasField("achievementCompleted"))
        {
            achievementCompletedJSON = DataManager.instance.saveJSON.GetField("achievementCompleted");
        }

        // Entries already saved as completed join achievement_complete in their saved order and
        // leave the pending list. The break is needed because RemoveAt shifts the indices under j.
        for(int i = 0; i < achievementCompletedJSON.list.Count; i++)
        {
            for(int j = 0; j < achievement.Count; j++)
            {
                if(achievementCompletedJSON.list[i].str.Equals(achievement[j].achieveID))
                {
                    achievement[j].currentValue = achievement[j].maxValue;
                    achievement[j].isCompleted = true;

                    if(achievementProgressJSON.HasField(achievement[j].achieveID))
                    {
                        achievementProgressJSON.RemoveField(achievement[j].achieveID);
                    }

                    achievement_complete.Add(achievement[j]);
                    achievement.RemoveAt(j);
                    break;
                }
            }
        }
        
        // An entry without saved progress gets a new detail seeded from its in-memory
        // currentValue, stored before the check runs.
        for (int i = 0; i < achievement.Count; i++)
        {
            JSONObject achievementDetail = new JSONObject(JSONObject.Type.OBJECT);
            if(achievementProgressJSON.HasField(achievement[i].achieveID))
            {
                achievementDetail = achievementProgressJSON.GetField(achievement[i].achieveID);
                achievement[i].currentValue = (int)achievementDetail.GetField("currentValue").i;
            }
            else
            {

                achievementDetail.AddField("currentValue", achievement[i].currentValue);
                achievementProgressJSON.SetField(achievement[i].achieveID, achievementDetail);
            }

            // CheckAchievement may overwrite currentValue, set isCompleted and add rewards.
            CheckAchievement(i);

            // Example: a success achievement with maxValue 5 after 3 clears stays pending with
            // currentValue 3 saved; after 5 clears its progress field is removed and it moves to
            // the completed list.
            if (!achievement[i].isCompleted)
            {
                achievementDetail.SetField("currentValue", achievement[i].currentValue);
                achievementProgressJSON.SetField(achievement[i].achieveID, achievementDetail);
            }
            else
            {
                if(achievementProgressJSON.HasField(achievement[i].achieveID))
                {
                    achievementProgressJSON.RemoveField(achievement[i].achieveID);
                }
                // Newly completed entries go to the front, so they come before those restored from
                // the save.
                achievement_complete.Insert(0, achievement[i]);
                achievement.RemoveAt(i);
                // Stepping back after RemoveAt keeps the entry that shifted into slot i from being
                // skipped.
                i--;
            }
        }
        // Gold is added once per pass, after every entry is checked; then progress, the completed
        // list and player data are written, in that order, before the merged save.
        DataManager.instance.playerInfo.userGold = DataManager.instance.playerInfo.userGold + rewardGold;
        DataManager.instance.saveJSON.SetField("achievementProgress", achievementProgressJSON);
        SaveCompletedAchievement();
        DataManager.instance.SetPlayerDataToJson();
        DataManager.instance.SaveMergedJSON();

        // The dialog starts only when at least one item was newly recorded; gold rewards never add
        // to these lists.
        if(newItemIDs != null && newItemIDs.Count > 0)
        {
            StartCoroutine(ShowNewItemDialog());
        }
    }

    /// <summary>
    /// The first property must be the stage, since its value is the stageID used by every later
    /// check.
    /// </summary>
    public void CheckAchievement(int achieveIndex)
    {
        // Counts the properties that are met; the achievement qualifies only when every property
        // counts.
        int propertyMatchedCount = 0;
        
        // After the loop this holds the type of the last property read, not the first. Failure
        // achievements never reassign it, so it stays STAGE_ID for them.
        PROPERTY_TYPE achieveType = PROPERTY_TYPE.STAGE_ID;

        string stageID = achievement[achieveIndex].achieveProperty[0].propertyValue;
        // A success achievement whose stage has no clear record, or a failure achievement whose
        // stage has no failure record, resets progress to 0 and returns without changing
        // isCompleted.
        if (!DataManager.instance.stageClearInfo.ContainsKey(stageID) && achievement[achieveIndex].isSuccess == true)
        {
            achievement[achieveIndex].currentValue = 0;
            return;
        }
        else if (!DataManager.instance.failedStage.ContainsKey(stageID) && achievement[achieveIndex].isSuccess == false)
        {
            achievement[achieveIndex].currentValue = 0;
            return;
        }

        for (int i = 0; i < achievement[achieveIndex].achieveProperty.Count; i++)
        {
            if (achievement[achieveIndex].isSuccess == true)
            {
                achieveType = achievement[achieveIndex].achieveProperty[i].propertyType;
                switch (achieveType)
                {
                    case PROPERTY_TYPE.STAGE_ID:
                        stageID = achievement[achieveIndex].achieveProperty[i].propertyValue;
                        if (DataManager.instance.stageClearInfo.ContainsKey(stageID))
                        {
                            propertyMatchedCount++;
                        }
                        break;
                    // For FA_ID and BOMB_ID, currentValue becomes the number stored for that ID in
                    // the stage's clearedFA or clearedBomb map, and maxValue is compared against
                    // that number.
                    case PROPERTY_TYPE.FA_ID:
                        if (DataManager.instance.stageClearInfo.ContainsKey(stageID) && DataManager.instance.stageClearInfo[stageID].clearedFA.ContainsKey(achievement[achieveIndex].achieveProperty[i].propertyValue))
                        {
                            achievement[achieveIndex].currentValue = DataManager.instance.stageClearInfo[stageID].clearedFA[achievement[achieveIndex].achieveProperty[i].propertyValue];
                            propertyMatchedCount++;
                        }
                        break;
                    case PROPERTY_TYPE.BOMB_ID:
                        if (DataManager.instance.stageClearInfo.ContainsKey(stageID) && DataManager.instance.stageClearInfo[stageID].clearedBomb.ContainsKey(achievement[achieveIndex].achieveProperty[i].propertyValue))
                        {
                            achievement[achieveIndex].currentValue = DataManager.instance.stageClearInfo[stageID].clearedBomb[achievement[achieveIndex].achieveProperty[i].propertyValue];
                            propertyMatchedCount++;
                        }
                        break;
                    case PROPERTY_TYPE.COIN:
                        // COIN and TIME are thresholds: clearGold must reach the value and
                        // bestClearTime must not exceed it; a value that does not parse throws
                        // here.
                        if (DataManager.instance.stageClearInfo.ContainsKey(stageID) && DataManager.instance.stageClearInfo[stageID].clearGold >= int.Parse(achievement[achieveIndex].achieveProperty[i].propertyValue))
                        {
                            propertyMatchedCount++;
                        }
                        break;
                    case PROPERTY_TYPE.TIME:
                        if (DataManager.instance.stageClearInfo.ContainsKey(stageID) && DataManager.instance.stageClearInfo[stageID].bestClearTime <= float.Parse(achievement[achieveIndex].achieveProperty[i].propertyValue))
                        {
                            propertyMatchedCount++;
                        }
                        break;
                }
            }
            else
            {
                // A failure achievement counts every property as met, since the guard above
                // already ensured the stage has a failure entry.
                if (DataManager.instance.failedStage.ContainsKey(stageID))
                    propertyMatchedCount++;
            }
            
        }

        // When the last property is a stage, or for any failure achievement, progress becomes the
        // stage's clear count or failure count.
        if (achieveType.Equals(PROPERTY_TYPE.STAGE_ID))
        {
            achievement[achieveIndex].currentValue = achievement[achieveIndex].isSuccess == false ?DataManager.instance.failedStage[stageID] : DataManager.instance.stageClearInfo[stageID].clearCount;
        }

        // Example: properties [STAGE_ID s1, TIME 30] with maxValue 1. With bestClearTime 25, both
        // match (2 of 2), achieveType is TIME, currentValue is set to 1 and the entry completes.
        // With bestClearTime 40, only 1 of 2 matches and isCompleted becomes false.
        if (propertyMatchedCount >= achievement[achieveIndex].achieveProperty.Count)
        {
            if (achieveType.Equals(PROPERTY_TYPE.TIME) || achieveType.Equals(PROPERTY_TYPE.COIN))
            {
                achievement[achieveIndex].currentValue = achievement[achieveIndex].maxValue;
            }

            if (achievement[achieveIndex].currentValue >= achievement[achieveIndex].maxValue)
            {
                
                // The saved unlockedItem object is read fresh for each completion and written back
                // after the switch, keeping one ID array per category.
                JSONObject unlockedItemJSONObject = new JSONObject(JSONObject.Type.OBJECT);
                bool isAlreadyUnlocked = false;
                if(DataManager.instance.saveJSON.HasField("unlockedItem"))
                {
                    unlockedItemJSONObject = DataManager.instance.saveJSON.GetField("unlockedItem");
                }
                // Each item branch sets the runtime isUnlock flag every time. It adds the ID to
                // the saved array and to the new-item lists only when that ID is not already
                // saved, so an already recorded reward is not announced again.
                switch (achievement[achieveIndex].achieveReward)
                {
                    case ACHIEVE_REWARD.BANANA:
                        rewardGold = rewardGold + achievement[achieveIndex].achieveRewardCount;
                        rewardGoldCount++;
                        break;
                    case ACHIEVE_REWARD.FA:
                        DataManager.instance.finalAction[achievement[achieveIndex].achieveRewardID].isUnlock = true;
                        JSONObject fJSONObj = new JSONObject(JSONObject.Type.OBJECT);
                        
                        if(unlockedItemJSONObject != null && unlockedItemJSONObject.HasField("finalAction"))
                        {
                            fJSONObj = unlockedItemJSONObject.GetField("finalAction");
                        }
                        
                        for (int i = 0; i < fJSONObj.Count; i++)
                        {
                            if (fJSONObj[i].str.Equals(achievement[achieveIndex].achieveRewardID))
                            {
                                isAlreadyUnlocked = true;
                            }
                        }

                        if (!isAlreadyUnlocked)
                        {
                            fJSONObj.Add(achievement[achieveIndex].achieveRewardID);
                            unlockedItemJSONObject.SetField("finalAction", fJSONObj);

                            newItemIDs.Add(achievement[achieveIndex].achieveRewardID);
                            newItemNames.Add(DataManager.instance.finalAction[achievement[achieveIndex].achieveRewardID].faName);
                            newItemType.Add(achievement[achieveIndex].achieveReward);
                        }
                        break;
                    case ACHIEVE_REWARD.BOMB:
                        DataManager.instance.bomb[achievement[achieveIndex].achieveRewardID].isUnlock = true;
                        JSONObject bJSONObj = new JSONObject(JSONObject.Type.OBJECT);
                        
                        if(unlockedItemJSONObject != null && unlockedItemJSONObject.HasField("bomb"))
                        {
                            bJSONObj = unlockedItemJSONObject.GetField("bomb");
                        }
                        
                        for (int i = 0; i < bJSONObj.Count; i++)
                        {
                            if (bJSONObj[i].str.Equals(achievement[achieveIndex].achieveRewardID))
                            {
                                isAlreadyUnlocked = true;
                            }
                        }

                        if (!isAlreadyUnlocked)
                        {
                            bJSONObj.Add(achievement[achieveIndex].achieveRewardID);
                            unlockedItemJSONObject.SetField("bomb", bJSONObj);

                            newItemIDs.Add(achievement[achieveIndex].achieveRewardID);
                            newItemNames.Add(DataManager.instance.bomb[achievement[achieveIndex].achieveRewardID].name);
                            newItemType.Add(achievement[achieveIndex].achieveReward);
                        }
                        break;
                    case ACHIEVE_REWARD.ITEM:
                        DataManager.instance.item[achievement[achieveIndex].achieveRewardID].isUnlock = true;
                        JSONObject iJSONObj = new JSONObject(JSONObject.Type.OBJECT);
                        if(unlockedItemJSONObject != null && unlockedItemJSONObject.HasField("item"))
                        {
                            iJSONObj = unlockedItemJSONObject.GetField("item");
                        }
                        for (int i = 0; i < iJSONObj.Count; i++)
                        {
                            if (iJSONObj[i].str.Equals(achievement[achieveIndex].achieveRewardID))
                            {
                                isAlreadyUnlocked = true;
                            }
                        }

                        if (!isAlreadyUnlocked)
                        {
                            iJSONObj.Add(achievement[achieveIndex].achieveRewardID);
                            unlockedItemJSONObject.SetField("item", iJSONObj);

                            newItemIDs.Add(achievement[achieveIndex].achieveRewardID);
                            newItemNames.Add(DataManager.instance.item[achievement[achieveIndex].achieveRewardID].itemName);
                            newItemType.Add(achievement[achieveIndex].achieveReward);
                        }
                        break;
                    case ACHIEVE_REWARD.BOSS:
                        DataManager.instance.bossInfo[achievement[achieveIndex].achieveRewardID].isUnlock = true;
                        JSONObject bossJSONObj = new JSONObject(JSONObject.Type.OBJECT);
                        if(unlockedItemJSONObject != null && unlockedItemJSONObject.HasField("boss"))
                        {
                            bossJSONObj = unlockedItemJSONObject.GetField("boss");
                        }
                        
                        for (int i = 0; i < bossJSONObj.Count; i++)
                        {
                            if (bossJSONObj[i].str.Equals(achievement[achieveIndex].achieveRewardID))
                            {
                                isAlreadyUnlocked = true;
                            }
                        }

                        if (!isAlreadyUnlocked)
                        {
                            bossJSONObj.Add(achievement[achieveIndex].achieveRewardID);
                            unlockedItemJSONObject.SetField("boss", bossJSONObj);
                            
                            newItemIDs.Add(achievement[achieveIndex].achieveRewardID);
                            newItemNames.Add(DataManager.instance.bossInfo[achievement[achieveIndex].achieveRewardID].bossName);
                            newItemType.Add(achievement[achieveIndex].achieveReward);
                        }
                        break;
                }
                DataManager.instance.saveJSON.SetField("unlockedItem", unlockedItemJSONObject);
                achievement[achieveIndex].isCompleted = true;
            }
        }
        else
        {
            achievement[achieveIndex].isCompleted = false;
        }
    }

    /// <summary>
    /// Row 0 is the header naming each column, and column 0 is skipped. Empty cells are ignored, so
    /// a missing field keeps its default. Properties are added in column order, so achieveStage
    /// comes first only if its column precedes the other property columns, as CheckAchievement
    /// requires.
    /// </summary>
    public void GetAchievementFromCSV()
    {
        tempTextAsset = Resources.Load(DataManager.instance.CSV_FILE_PATH + "Achievement") as TextAsset;
        csvTable = DataManager.instance.GetTableFromCSV(tempTextAsset);
        
        string[] header = csvTable[0];

        for (int i = 1; i < csvTable.Length; i++)
        {
            Achievement ach = new Achievement();
            for (int j = 1; j < csvTable[i].Length; j++)
            {
                // A new Property per cell keeps each added property a distinct object.
                Property tempProp = new Property();
                if (csvTable[i][j].Equals(string.Empty)) continue;
                switch (header[j])
                {
                    case "achieveID":
                        ach.achieveID = csvTable[i][j];
                        break;
                    case "achieveName":
                        ach.achieveName = csvTable[i][j];
                        break;
                    case "achieveDesc":
                        ach.achieveDesc = csvTable[i][j];
                        break;
                    case "achieveStage":
                        tempProp.propertyType = PROPERTY_TYPE.STAGE_ID;
                        tempProp.propertyValue = csvTable[i][j];
                        ach.achieveProperty.Add(tempProp);
                        break;
                    case "achieveFA":
                        tempProp.propertyType = PROPERTY_TYPE.FA_ID;
                        tempProp.propertyValue = csvTable[i][j];
                        ach.achieveProperty.Add(tempProp);
                        break;
                    case "achieveBomb":
                        tempProp.propertyType = PROPERTY_TYPE.BOMB_ID;
                        tempProp.propertyValue = csvTable[i][j];
                        ach.achieveProperty.Add(tempProp);
                        break;
                    case "achieveTime":
                        tempProp.propertyType = PROPERTY_TYPE.TIME;
                        tempProp.propertyValue = csvTable[i][j];
                        ach.achieveProperty.Add(tempProp);
                        break;
                    case "achieveCoin":
                        tempProp.propertyType = PROPERTY_TYPE.COIN;
                        tempProp.propertyValue = csvTable[i][j];
                        ach.achieveProperty.Add(tempProp);
                        break;
                    // achieveCount marks a success achievement and achieveFailCount a failure one;
                    // if a row fills both, the later column sets isSuccess and maxValue.
                    case "achieveCount":
                        ach.maxValue = int.Parse(csvTable[i][j]);
                        ach.isSuccess = true;
                        break;
                    case "achieveFailCount":
                        ach.maxValue = int.Parse(csvTable[i][j]);
                        ach.isSuccess = false;
                        break;
                    // Unrecognized reward text leaves achieveReward at its default value.
                    case "achieveReward":
                        if(csvTable[i][j].Equals("BANANA"))
                        {
                            ach.achieveReward = ACHIEVE_REWARD.BANANA;
                        }
                        else if(csvTable[i][j].Equals("FA"))
                        {
                            ach.achieveReward = ACHIEVE_REWARD.FA;
                        }
                        else if(csvTable[i][j].Equals("BOMB"))
                        {
                            ach.achieveReward = ACHIEVE_REWARD.BOMB;
                        }
                        else if(csvTable[i][j].Equals("BOSS"))
                        {
                            ach.achieveReward = ACHIEVE_REWARD.BOSS;
                        }
                        else if(csvTable[i][j].Equals("ITEM"))
                        {
                            ach.achieveReward = ACHIEVE_REWARD.ITEM;
                        }
                        break;
                    case "achieveRewardCount":
                        ach.achieveRewardCount = int.Parse(csvTable[i][j]);
                        break;
                    case "achieveRewardID":
                        ach.achieveRewardID = csvTable[i][j];
                        break;
                    case "achieveGoogleID":
                        ach.achieveGoogleID = csvTable[i][j];
                        break;
                }
            }
            achievement.Add(ach);
        }
    }

    /// <summary>
    /// Rebuilds the array from achievement_complete in list order and stores it in the save JSON;
    /// CheckAchievements calls SaveMergedJSON afterwards.
    /// </summary>
    public void SaveCompletedAchievement()
    {
        achievementCompletedJSON = new JSONObject(JSONObject.Type.ARRAY);

        for(int i = 0; i < achievement_complete.Count; i++)
        {
            achievementCompletedJSON.Add(achievement_complete[i].achieveID);
        }
        DataManager.instance.saveJSON.SetField("achievementCompleted", achievementCompletedJSON);
    }

    /// <summary>
    /// Shows each queued item in turn: resets the panel, picks a title term by reward type, uses
    /// the sprite named after the item ID when one exists, fires the panel FSM's show event, then
    /// waits until the panel is deactivated.
    /// </summary>
    public IEnumerator ShowNewItemDialog()
    {
        // Fallback icon; stays null if no sprite is named bomb012.
        Sprite defaultSprite = null;
        for (int i = 0; i < DataManager.instance.buttons.Length; i++)
        {
            if (DataManager.instance.buttons[i].name.Equals("bomb012"))
            {
                defaultSprite = DataManager.instance.buttons[i];
                break;
            }
        }

        for(int i = 0; i < newItemIDs.Count; i++)
        {
            textNewItem.text = string.Empty;
            textNewItemTitle.text = string.Empty;
            panelNewItem.SetActive(true);
            newItemIcon.sprite = defaultSprite;

            switch (newItemType[i])
            {
                case ACHIEVE_REWARD.FA:
                    textNewItemTitle.text = "Terms=newWeapon";
                    break;
                case ACHIEVE_REWARD.BOMB:
                    textNewItemTitle.text = "Terms=newBomb";
                    break;
                case ACHIEVE_REWARD.BOSS:
                    textNewItemTitle.text = "Terms=newLevel";
                    break;
                case ACHIEVE_REWARD.ITEM:
                    textNewItemTitle.text = "Terms=newItem";
                    break;
            }

            for (int j = 0; j < DataManager.instance.buttons.Length; j++)
            {
                if (DataManager.instance.buttons[j].name.Equals(newItemIDs[i]))
                {
                    newItemIcon.sprite = DataManager.instance.buttons[j];
                    break;
                }
            }
            textNewItem.text = "Names="+newItemNames[i];
            panelNewItem.GetComponent<PlayMakerFSM>().Fsm.Event("show");
            yield return new WaitUntil(() => panelNewItem.activeInHierarchy == false);
        }
        // Only the names are cleared here; IDs and types remain until the next CheckAchievements
        // call.
        newItemNames.Clear();
    }
}
