/*
 * Shows achievements in a scrolling list that recycles a fixed set of ButtonAchievement rows.
 * Refresh maps each row to an entry from AchievementManager's pending or completed list, starting
 * at topIndex, and resizes the scroll content to fit that list. OnValueChanged compares the grid
 * position with movedPosition. For each row height plus gap crossed, it moves topIndex and shifts
 * the first or last row by 1750 to the other end, then refreshes. Open and Close show and hide the
 * panel and disable, then restore, the back-key manager; the Show methods reset scrolling and
 * switch mode.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Achievement panel
/// </summary>
public class PanelAchievement : MonoBehaviour 
{
	public List<ButtonAchievement> buttonAchievement = new List<ButtonAchievement>();
	public ACHIEVEMENT_MODE achievementMode;

	public ScrollRect scrollRect;
	public RectTransform grid;
	public float gap = 10f;
	public int topIndex = 0;
	
	private bool backKeyManagerIsAvailable;
	private PlayMakerFSM panelAchievementFSM;

	private float movedPosition = 0f;
	
	public void Awake()
	{
		// The order of this list is display order; OnValueChanged rotates it as rows are recycled.
		buttonAchievement = GetComponentsInChildren<ButtonAchievement>().ToList();
		panelAchievementFSM = GetComponent<PlayMakerFSM>();
		// Content height is (row height + gap) × (count − 1) + gap; for example, rows of 150, a
		// gap of 10 and 5 achievements give 160 × 4 + 10 = 650. At least one child row is required
		// for buttonAchievement[0].
		scrollRect.content.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, (buttonAchievement[0].GetComponent<RectTransform>().rect.height + gap) 
			* (AchievementManager.instance.achievement.Count - 1) + gap);
	}

	public void OnEnable()
	{
		// Achievement lists are brought up to date before any rows are filled.
		AchievementManager.instance.CheckAchievements();
		Refresh();
	}

	public void Refresh()
	{
		switch(achievementMode)
		{
			case ACHIEVEMENT_MODE.INCOMPLETE:

				scrollRect.content.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, (buttonAchievement[0].GetComponent<RectTransform>().rect.height + gap) 
					* (AchievementManager.instance.achievement.Count) + gap);

				for(int i = 0; i < buttonAchievement.Count; i++)
				{
					// With nothing pending there is no entry to show, so the rows are hidden.
					buttonAchievement[i].gameObject.SetActive(AchievementManager.instance.achievement.Count > 0);
					if(AchievementManager.instance.achievement.Count == 0) continue;

					// Wraps by modulo; for example, topIndex 3 and row 4 with 5 entries gives 7 %
					// 5 = 2.
					int index = topIndex + i;

					if(index >= AchievementManager.instance.achievement.Count)
					{
						index %= AchievementManager.instance.achievement.Count;
					} 

					if(index < 0)
					{
						index = AchievementManager.instance.achievement.Count - 1;
					}

					buttonAchievement[i].currentAchieveID = AchievementManager.instance.achievement[index].achieveID;
					buttonAchievement[i].Refresh(achievementMode);
				}
				break;
			case ACHIEVEMENT_MODE.COMPLETE:
				scrollRect.content.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, (buttonAchievement[0].GetComponent<RectTransform>().rect.height + gap) 
					* (AchievementManager.instance.achievement_complete.Count) + gap);

				for(int i = 0; i < buttonAchievement.Count; i++)
				{
					// Completed mode shows only as many rows as there are completed entries and
					// hides the rest.
					if(i >= AchievementManager.instance.achievement_complete.Count)
					{
						buttonAchievement[i].gameObject.SetActive(false);
					}
					else
					{
						buttonAchievement[i].gameObject.SetActive(true);

						int index = topIndex + i;

						if(index >= AchievementManager.instance.achievement_complete.Count)
						{
							// Wraps by subtracting the count once; for example, index 5 with 4
							// completed entries becomes 1.
							index -= AchievementManager.instance.achievement_complete.Count;
						} 

						if(index < 0)
						{
							index = AchievementManager.instance.achievement_complete.Count - 1;
						}

						buttonAchievement[i].currentAchieveID = AchievementManager.instance.achievement_complete[index].achieveID;
						buttonAchievement[i].Refresh(achievementMode);
					}
				}
				break;
		}
	}

	/// <summary>
	///  Open achievement panel
	/// </summary>
	public void Open()
	{
		SoundManager.instance.Play("ui_yes", false, false, 1f);

		achievementMode = ACHIEVEMENT_MODE.INCOMPLETE;

		gameObject.SetActive(true);

		// Remembers whether the back-key manager was active so Close can restore that exact state.
		backKeyManagerIsAvailable = DataManager.instance.backKeyManager.gameObject.activeInHierarchy;
		DataManager.instance.backKeyManager.gameObject.SetActive(false);
	}

	/// <summary>
	/// Close achievement panel
	/// </summary>
	public void Close()
	{
		SoundManager.instance.Play("ui_no", false, false, 1f);

		// Scroll state is reset before hiding so the next Open starts at the top.
		topIndex = 0;
		ResetButtonPositions();
		DataManager.instance.backKeyManager.gameObject.SetActive(backKeyManagerIsAvailable);

		// The panel is hidden through its FSM hide event, not through SetActive.
		panelAchievementFSM.Fsm.Event("hide");
	}

	public void OnValueChanged(Vector2 movement)
	{
		// When content has moved down by more than one gap, the index steps back one entry and the
		// last row moves to the top. The loop lets a fast scroll cross several rows in one call.
		while(grid.anchoredPosition.y - movedPosition < -gap)
		{
			if(topIndex.Equals(0))
			{
				switch(achievementMode)
				{
					case ACHIEVEMENT_MODE.INCOMPLETE:

						topIndex = 0;
						break;
					case ACHIEVEMENT_MODE.COMPLETE:

						topIndex = 0;
						break;
				}	
			}
			else
			{
				topIndex--;
			}
			// movedPosition tracks how far the rows have been shifted, in whole row-plus-gap
			// steps, so later comparisons are relative to it.
			movedPosition -= buttonAchievement[0].GetComponent<RectTransform>().rect.height + gap;

			ButtonAchievement buttonPopUp = buttonAchievement[buttonAchievement.Count - 1];
			buttonAchievement.RemoveAt(buttonAchievement.Count - 1);
			buttonAchievement.Insert(0, buttonPopUp);
			// Shifts the recycled row up by a fixed 1750 and makes it the first sibling, matching
			// its new place at the front of the list.
			buttonPopUp.GetComponent<RectTransform>().anchoredPosition += new Vector2(0f, 1750f);
			buttonPopUp.GetComponent<RectTransform>().SetAsFirstSibling();
		}

		// When content has moved up by more than one row plus gap, topIndex advances (or wraps to
		// 0) and the first row moves to the bottom.
		while(grid.anchoredPosition.y - movedPosition > (buttonAchievement[0].GetComponent<RectTransform>().rect.height + gap))
		{
			switch(achievementMode)
			{
				case ACHIEVEMENT_MODE.INCOMPLETE:

					// topIndex can reach Count itself before wrapping; Refresh then wraps the row
					// index, so with 5 entries topIndex 5 maps row 0 to entry 0.
					if(topIndex < AchievementManager.instance.achievement.Count)
					{
						topIndex++;
					} 
					else
					{
						topIndex = 0;
					}
					break;
				case ACHIEVEMENT_MODE.COMPLETE:

					if(topIndex < AchievementManager.instance.achievement_complete.Count)
					{
						topIndex++;
					}
					else
					{
						topIndex = 0;
					}
					break;
			}
			
			movedPosition += buttonAchievement[0].GetComponent<RectTransform>().rect.height + gap;

			ButtonAchievement buttonPopUp = buttonAchievement[0];
			buttonAchievement.RemoveAt(0);
			buttonAchievement.Add(buttonPopUp);
			buttonPopUp.GetComponent<RectTransform>().anchoredPosition -= new Vector2(0f, 1750f);
			buttonPopUp.GetComponent<RectTransform>().SetAsLastSibling();
		}

		// Rows are rebound to entries after every scroll event, even when no row moved.
		Refresh();
	}

	public void ResetButtonPositions()
	{
		grid.anchoredPosition = Vector2.zero;
		movedPosition = 0f;

		for(int i = 0; i < buttonAchievement.Count; i++)
		{
			// Reactivates rows that completed mode may have hidden.
			buttonAchievement[i].gameObject.SetActive(true);
			// Stacks rows down from y = 0 at (row height + gap) spacing with x fixed at −540; for
			// example, height 150 and gap 10 put row 2 at −320.
			buttonAchievement[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(-540f, -i * (buttonAchievement[0].GetComponent<RectTransform>().rect.height + gap));
		}
	}

	/// <summary>
	/// topIndex and row positions are reset before the mode switch so rows map from the first entry
	/// of the new list.
	/// </summary>
	public void ShowIncompleteList()
	{
		topIndex = 0;
		ResetButtonPositions();

		achievementMode = ACHIEVEMENT_MODE.INCOMPLETE;
		Refresh();
	}

	public void ShowCompleteList()
	{
		topIndex = 0;
		ResetButtonPositions();

		achievementMode = ACHIEVEMENT_MODE.COMPLETE;
		Refresh();
	}
}
