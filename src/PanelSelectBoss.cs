/*
 * Shows a carousel of unlocked bosses. Refresh rebuilds the unlocked list from
 * DataManager.bossInfo and draws the current boss's name, description and artwork. It also shades
 * the shadow illustration by how many of that boss's stages are cleared. NextBoss and
 * PreviousBoss, reached from the buttons or a horizontal drag, wrap the index and write the chosen
 * boss and its start stage back into DataManager; WaitAnimator then plays a slide animation and
 * calls Refresh half a second later. DataManager.currentBossID is the shared state, and Refresh
 * re-derives the index from it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

public class PanelSelectBoss : MonoBehaviour, IDragHandler
{
    public RawImage illustShadow;
    private Animator illustShadowAnimator;
    public SpriteRenderer illustBackground;
    public TextConverter textConverter;
    public Text nameBossText;
    public Text descBossText;
    public Button buttonPrevBoss;
    public Button buttonNextBoss;
    private List<string> stageIDs = new List<string>();
    private List<string> bossIDs = new List<string>();
    /// <summary>
    /// Position of DataManager.currentBossID in bossIDs, or -1 when that boss is not unlocked,
    /// because IndexOf then finds nothing.
    /// </summary>
    private int selectedBossIndex;
    private int maxBossStageCount;
    /// <summary>
    /// Set by OnDrag to block further swipes until WaitAnimator finishes, so one drag changes the
    /// boss only once.
    /// </summary>
    private bool isSwiped;

    private void Awake()
    {
        this.illustShadowAnimator = this.illustShadow.gameObject.GetComponent<Animator>();

        var allBossIDs = DataManager.instance.bossInfo.Keys.ToList();
        for (int i = 0; i < allBossIDs.Count; i++)
        {
            if (DataManager.instance.bossInfo[allBossIDs[i]].isUnlock)
                this.bossIDs.Add(allBossIDs[i]);
            // The current boss is matched after the unlock check, so the index points into the
            // unlocked list; a locked current boss gives -1.
            if (allBossIDs[i] == DataManager.instance.currentBossID)
                this.selectedBossIndex = this.bossIDs.IndexOf(allBossIDs[i]);
        }
    }

    public void OnEnable()
    {
        Refresh();
    }

    public void Refresh()
    {
        // Buttons are re-enabled first because WaitAnimator disables them; they are disabled again
        // below when fewer than two bosses are unlocked.
        buttonPrevBoss.interactable = true;
        buttonNextBoss.interactable = true;
        this.maxBossStageCount = 0;

        // This early return leaves the buttons enabled and the lists and index unchanged.
        if (illustShadow == null || illustBackground == null || nameBossText == null || descBossText == null)
            return;

        bossIDs.Clear();

        foreach (string id in DataManager.instance.bossInfo.Keys)
        {
            if (DataManager.instance.bossInfo[id].isUnlock)
                bossIDs.Add(id);
        }

        if (bossIDs.Count < 2)
        {
            buttonPrevBoss.interactable = false;
            buttonNextBoss.interactable = false;
        }

        stageIDs.Clear();

        // With no boss chosen yet, "boss002" becomes the current boss and is written back to
        // DataManager.
        if (string.IsNullOrEmpty(DataManager.instance.currentBossID))
            DataManager.instance.currentBossID = "boss002";
        selectedBossIndex = bossIDs.IndexOf(DataManager.instance.currentBossID);

        illustShadow.texture = Resources.Load<Texture>(DataManager.instance.DRESS_IMAGE_PATH + DataManager.instance.bossInfo[DataManager.instance.currentBossID].bossShadow);

        var illustShadowMaterial = illustShadow.material;

        // The "Names=" and "Descs=" prefixes are keys that textConverter turns into localized text
        // in the call just below.
        nameBossText.text = "Names=" + DataManager.instance.bossInfo[DataManager.instance.currentBossID].bossName;
        descBossText.text = "Descs=" + DataManager.instance.bossInfo[DataManager.instance.currentBossID].bossDesc;
        textConverter.OnEnable();

        // Cleared stages of the current boss are the keys of stageClearInfo whose stageInfo names
        // this boss.
        foreach (string id in DataManager.instance.stageClearInfo.Keys)
        {
            if (DataManager.instance.stageInfo[id].stageBossID.Equals(DataManager.instance.currentBossID) == false)
                continue;

            stageIDs.Add(id);
        }

        // Counts every stage of the boss, cleared or not; each cleared stage above is counted here
        // too, so maxBossStageCount is at least stageIDs.Count.
        foreach(var stage in DataManager.instance.stageInfo)
        {
            if (stage.Value.stageBossID.Equals(DataManager.instance.currentBossID) == false)
                continue;

            this.maxBossStageCount++;
        }

        // After sorting, the last entry is the highest cleared stage ID, and its clear image is
        // shown.
        stageIDs.Sort();

        string illustName = null;

        if (stageIDs == null || stageIDs.Count < 1)
        {
            // With no cleared stage, the artwork falls back to the stageBoss image of the boss's
            // start stage.
            illustName = DataManager.instance.stageInfo[DataManager.instance.bossInfo[DataManager.instance.currentBossID].stageStart].stageBoss;
        }
        else
        {
            illustName = DataManager.instance.stageInfo[stageIDs[stageIDs.Count - 1]].clearImage;
        }

        illustBackground.sprite = Resources.Load<Sprite>(DataManager.instance.DRESS_IMAGE_PATH + illustName);

        // Example: 3 of 5 stages cleared gives _FlashAmount 1 - 3/5 = 0.4, and the shadow shows
        // the background artwork; with two or fewer cleared, the amount is 1.
        if (stageIDs.Count > 2)
        {
            illustShadowMaterial.SetFloat("_FlashAmount", 1 - ((float)stageIDs.Count / (float)this.maxBossStageCount));
            illustShadow.material = illustShadowMaterial;
            illustShadow.texture = this.illustBackground.sprite.texture;
        }
        else
        {
            illustShadowMaterial.SetFloat("_FlashAmount", 1);
            illustShadow.material = illustShadowMaterial;
        }
    }

    public void NextBoss()
    {
        SoundManager.instance.Play("ui_select");

        if (bossIDs.Count < 2)
            return;


        // Wraps from the last boss to the first.
        if (selectedBossIndex >= bossIDs.Count - 1)
        {
            selectedBossIndex = 0;
        }
        else
        {
            selectedBossIndex++;
        }


        DataManager.instance.currentBossID = bossIDs[selectedBossIndex];
        // Switching boss also resets the selected stage to that boss's start stage.
        DataManager.instance.currentStageID = DataManager.instance.bossInfo[DataManager.instance.currentBossID].stageStart;

        StartCoroutine(WaitAnimator("BossNext"));
    }

    public void PreviousBoss()
    {
        SoundManager.instance.Play("ui_select");

        if (bossIDs.Count < 2)
            return;


        if (selectedBossIndex <= 0)
        {
            selectedBossIndex = bossIDs.Count - 1;
        }
        else
        {
            selectedBossIndex--;
        }


        DataManager.instance.currentBossID = bossIDs[selectedBossIndex];
        DataManager.instance.currentStageID = DataManager.instance.bossInfo[DataManager.instance.currentBossID].stageStart;

        StartCoroutine(WaitAnimator("BossPrev"));
    }

    IEnumerator WaitAnimator(string stateName)
    {
        // Buttons stay locked for the 0.5 second animation; the Refresh at the end re-enables them
        // and redraws for the boss already written to DataManager.
        this.buttonPrevBoss.interactable = false;
        this.buttonNextBoss.interactable = false;
        this.illustShadowAnimator.Play(stateName);
        yield return new WaitForSeconds(0.5f);
        this.isSwiped = false;
        Refresh();
    }

    public void OnDisable()
    {
        stageIDs.Clear();
        // isSwiped is reset so a drag works at once when the panel is enabled again.
        this.isSwiped = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (this.isSwiped || bossIDs.Count < 2)
            return;

        // A drag of more than 5 screen units in one event picks a boss: leftward goes to the
        // previous one, rightward to the next.
        if (eventData.delta.x < -5f)
        {
            this.isSwiped = true;
            this.PreviousBoss();
        }

        else if (eventData.delta.x > 5f)
        {
            this.isSwiped = true;
            this.NextBoss();
        }
    }
}
