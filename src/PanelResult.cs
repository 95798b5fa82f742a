/*
 * Fills the results screen from DataManager and AchievementManager after a stage.
 * resultCurrentCoin is set from outside before Refresh is called and is zeroed at the end of
 * Refresh.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PanelResult : MonoBehaviour
{
    public Text textResultTime;
    public Text textResultCloth;
    public Text textResultFA;
    public Text textResultBomb;
    public Text textResultGetBanana;
    public Text textResultAchievement;
    public Text textResultBananaResult;

    [HideInInspector]
    public int resultCurrentCoin;

    private static PanelResult _instance = null;
    
    /// <summary>
    /// Finds the panel in the scene on first use; if none exists, it creates a new GameObject named
    /// "PanelResult" carrying a bare component.
    /// </summary>
    public static PanelResult instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<PanelResult>();
                if (_instance == null)
                {
                    GameObject temp = new GameObject("PanelResult");
                    _instance = temp.AddComponent<PanelResult>();
                }
            }
            return _instance;
        }
    }

#region Public Methods

    public void Refresh()
    {
        // Runs before the reward fields below are read.
        AchievementManager.instance.CheckAchievements();

        // Formats minutes, seconds and hundredths, so 75.236 s gives "01:15.23". A time of exactly
        // 0 shows the stage-fail key instead.
        TimeSpan ts = TimeSpan.FromSeconds(DataManager.instance.totalClearTime);
        textResultTime.text = DataManager.instance.totalClearTime.Equals(0f) ? "Terms=stageFail" :
            string.Format("{0:D2}:{1:D2}.{2:D2}", (int)ts.TotalMinutes, ts.Seconds, ts.Milliseconds / 10);
        // An empty stage ID shows the game-clear key; otherwise the current stage's boss selects
        // the dress name.
        if (!DataManager.instance.currentStageID.Equals(String.Empty))
        {
            textResultCloth.text = string.Format("Names={0}", 
                DataManager.instance.dress[DataManager.instance.stageInfo[DataManager.instance.currentStageID].stageBoss].dressName);
        }
        else
        {
            textResultCloth.text = "Terms=gameClear";
        }
        textResultFA.text = string.Format("Names={0}", DataManager.instance.finalAction[DataManager.instance.playerInfo.userFA].faName);
        textResultBomb.text = string.Format("Names={0}", DataManager.instance.bomb[DataManager.instance.playerInfo.userBomb].name);

        textResultGetBanana.text = resultCurrentCoin.ToString();

        // The 50 here is a fixed literal in the text, and the value shown after it is rewardGold
        // as stored, not computed here.
        textResultAchievement.text = string.Format("{0}X{1}={2}", AchievementManager.instance.rewardGoldCount, 
            50, AchievementManager.instance.rewardGold);

        textResultBananaResult.text = string.Format("{0}", resultCurrentCoin + AchievementManager.instance.rewardGold);

        GetComponent<TextConverter>().OnEnable();

        // Cleared after display so that the next result starts from zero.
        resultCurrentCoin = 0;
    }

    public void ShowAchievementsUI()
    {
        Social.ShowAchievementsUI();
    }

    public void ShowLeaderboardUI()
    {
        Social.ShowLeaderboardUI();
    }

#endregion Public Methods
}
