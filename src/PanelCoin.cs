/*
 * Shows the player's gold count as text, set on Awake and again whenever RefreshButton is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelCoin : MonoBehaviour
{
    public Text coinText;

    private void Awake()
    {
        RefreshButton();
    }

    public void RefreshButton()
    {
        coinText.text = DataManager.instance.playerInfo.userGold.ToString();
    }
}
