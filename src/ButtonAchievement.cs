/*
 * Fills one achievement row in the UI from AchievementManager's pending or completed list,
 * matching the row by currentAchieveID. Refresh looks up the entry, picks a reward icon from
 * DataManager's sprites, writes title, description, progress and gold amount, then runs the
 * attached TextConverter. OnEnable refreshes the row as a pending one.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonAchievement : MonoBehaviour
{

    public Text textTitle;
    public Text textDesc;
    public Image iconReward;
    public Slider sliderProgress;
	public Text textProgress;
    public Text textRewardCount;

    [HideInInspector]
	public string currentAchieveID;
    [HideInInspector]
    public RectTransform viewPort;

    /// <summary>
    /// Index into whichever list the mode selects, or -1 when the ID is not found.
    /// </summary>
    int currentAchieveIndex;

	public void OnEnable()
    {
        Refresh(ACHIEVEMENT_MODE.INCOMPLETE);
    }

    public void Refresh(ACHIEVEMENT_MODE achievementMode)
    {
        // A row without an ID returns before any text is set and before the TextConverter call.
        if (currentAchieveID.Length < 1) return;
        switch(achievementMode)
        {
            case ACHIEVEMENT_MODE.INCOMPLETE:
            // A row whose ID is not in this list (e.g. a completed entry) is left untouched.
            currentAchieveIndex = -1;
            for(int i = 0; i < AchievementManager.instance.achievement.Count; i++)
            {
                if(AchievementManager.instance.achievement[i].achieveID.Equals(currentAchieveID))
                {
                    currentAchieveIndex = i;
                    break;
                }
            }
            if (currentAchieveIndex < 0) return;

            // An exact sprite-name match with achieveRewardID wins and stops the search. For gold
            // rewards, cash001 is taken without stopping, so a later exact match still replaces
            // it.
            for (int i = 0; i < DataManager.instance.buttons.Length; i++)
            {
                if (AchievementManager.instance.achievement[currentAchieveIndex].achieveRewardID != null && AchievementManager.instance.achievement[currentAchieveIndex].achieveRewardID.Equals(DataManager.instance.buttons[i].name))
                {
                    iconReward.sprite = DataManager.instance.buttons[i];
                    break;
                }
                else if(AchievementManager.instance.achievement[currentAchieveIndex].achieveReward.Equals(ACHIEVE_REWARD.BANANA) && DataManager.instance.buttons[i].name.Equals("cash001"))
                {
                    iconReward.sprite = DataManager.instance.buttons[i];
                }
            }

            textRewardCount.text = string.Empty;
            if (AchievementManager.instance.achievement[currentAchieveIndex].achieveReward.Equals(ACHIEVE_REWARD.BANANA))
            {
                textRewardCount.text = AchievementManager.instance.achievement[currentAchieveIndex].achieveRewardCount.ToString();
            }
            textTitle.text = "Names=" + AchievementManager.instance.achievement[currentAchieveIndex].achieveName;
            textDesc.text = "Descs=" + AchievementManager.instance.achievement[currentAchieveIndex].achieveDesc;
            // Example: currentValue 3 of maxValue 5 gives slider 0.6 and "3 / 5". A currentValue
            // of 7 shows "5 / 5" because the label is clamped to 0..maxValue; the slider value is
            // not clamped here.
            sliderProgress.value = (float)AchievementManager.instance.achievement[currentAchieveIndex].currentValue / AchievementManager.instance.achievement[currentAchieveIndex].maxValue;
            textProgress.text = string.Format("{0} / {1}", Mathf.Clamp(AchievementManager.instance.achievement[currentAchieveIndex].currentValue, 0, AchievementManager.instance.achievement[currentAchieveIndex].maxValue), AchievementManager.instance.achievement[currentAchieveIndex].maxValue);
            break;
            case ACHIEVEMENT_MODE.COMPLETE:
            currentAchieveIndex = -1;
            // Same steps as the pending case, applied to achievement_complete; restored entries
            // carry currentValue equal to maxValue.
            for(int i = 0; i < AchievementManager.instance.achievement_complete.Count; i++)
            {
                if(AchievementManager.instance.achievement_complete[i].achieveID.Equals(currentAchieveID))
                {
                    currentAchieveIndex = i;
                    break;
                }
            }
            if (currentAchieveIndex < 0) return;
            for (int i = 0; i < DataManager.instance.buttons.Length; i++)
            {
                if (AchievementManager.instance.achievement_complete[currentAchieveIndex].achieveRewardID != null && AchievementManager.instance.achievement_complete[currentAchieveIndex].achieveRewardID.Equals(DataManager.instance.buttons[i].name))
                {
                    iconReward.sprite = DataManager.instance.buttons[i];
                    break;
                }
                else if(AchievementManager.instance.achievement_complete[currentAchieveIndex].achieveReward.Equals(ACHIEVE_REWARD.BANANA) && DataManager.instance.buttons[i].name.Equals("cash001"))
                {
                    iconReward.sprite = DataManager.instance.buttons[i];
                }
            }

            textRewardCount.text = string.Empty;
            if (AchievementManager.instance.achievement_complete[currentAchieveIndex].achieveReward.Equals(ACHIEVE_REWARD.BANANA))
            {
                textRewardCount.text = AchievementManager.instance.achievement_complete[currentAchieveIndex].achieveRewardCount.ToString();
            }
            textTitle.text = "Names=" + AchievementManager.instance.achievement_complete[currentAchieveIndex].achieveName;
            textDesc.text = "Descs=" + AchievementManager.instance.achievement_complete[currentAchieveIndex].achieveDesc;
            sliderProgress.value = (float)AchievementManager.instance.achievement_complete[currentAchieveIndex].currentValue / AchievementManager.instance.achievement_complete[currentAchieveIndex].maxValue;
            textProgress.text = string.Format("{0} / {1}", Mathf.Clamp(AchievementManager.instance.achievement_complete[currentAchieveIndex].currentValue, 0, AchievementManager.instance.achievement_complete[currentAchieveIndex].maxValue), AchievementManager.instance.achievement_complete[currentAchieveIndex].maxValue);
            break;
        }
        // Reached only when a matching entry was found, after all texts are set.
        GetComponent<TextConverter>().OnEnable();
    }
}
