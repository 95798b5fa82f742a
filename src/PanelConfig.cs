/*
 * Settings panel that loads saved options into its controls on enable, writes each change straight
 * back to DataManager.instance.playerInfo, and saves when closed. Panel corner and button
 * arrangement are integers cycled through 0 to 3 with wraparound, and each change redraws a small
 * preview icon in the same order PanelButtons uses for the real HUD. The framerate option toggles
 * between 100 and 60, and the guest-account option resets player data and reloads the first scene.
 * Open and Close handle the back-key manager and Escape the same way as the cash panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class PanelConfig : MonoBehaviour
{
    public Toggle toggleBGM;
    public Toggle toggleSE;
    public Slider sliderControlSensitivity;
    public Text textFramerate;
    public Text textDesc;
    public GameObject panelCredit;

    public RectTransform iconPanel;
    public RectTransform iconFA;
    public RectTransform iconBomb;

    public TextConverter configTextConverter;
    private PlayMakerFSM panelConfigFSM;
    private bool backKeyManagerIsAvailable;

    /// <summary>
    /// Fills the controls from saved data before setting the text keys and running ConvertText. A
    /// new Escape wait starts on every enable.
    /// </summary>
    public void OnEnable()
    {
        panelConfigFSM = GetComponent<PlayMakerFSM>();
        toggleBGM.isOn = DataManager.instance.playerInfo.enableBGM;
        toggleSE.isOn = DataManager.instance.playerInfo.enableSE;
        sliderControlSensitivity.value = DataManager.instance.playerInfo.controlSensitivity;
        RefreshPanelPosition();
        RefreshButtonPosition();

        if (DataManager.instance.isGuestPlay)
            textDesc.text = "Terms=googleComment";
        else
            textDesc.text = "Terms=guestComment";
        // Only a target of exactly 100 selects the first label; any other value selects the
        // second.
        textFramerate.text = Application.targetFrameRate.Equals(100) ? "Terms=optionFrameBtn01" : "Terms=optionFrameBtn02";

        configTextConverter.ConvertText();
        StartCoroutine(WaitForEscape());
    }

#region Public Methods

    /// <summary>
    /// Places the preview icon in the chosen corner, inset 10 px: 0 bottom-left, 1 bottom-right, 2
    /// top-left, 3 top-right. Any other value leaves the icon in place.
    /// </summary>
    public void RefreshPanelPosition()
    {
        switch (DataManager.instance.playerInfo.panelPosition)
        {
            case 0:
                iconPanel.anchorMin = Vector2.zero;
                iconPanel.anchorMax = Vector2.zero;
                iconPanel.pivot = Vector2.zero;
                iconPanel.anchoredPosition = new Vector2(10f, 10f);
                break;
            case 1:
                iconPanel.anchorMin = new Vector2(1f, 0f);
                iconPanel.anchorMax = new Vector2(1f, 0f);
                iconPanel.pivot = new Vector2(1f, 0f);
                iconPanel.anchoredPosition = new Vector2(-10f, 10f);
                break;
            case 2:
                iconPanel.anchorMin = new Vector2(0f, 1f);
                iconPanel.anchorMax = new Vector2(0f, 1f);
                iconPanel.pivot = new Vector2(0f, 1f);
                iconPanel.anchoredPosition = new Vector2(10f, -10f);
                break;
            case 3:
                iconPanel.anchorMin = Vector2.one;
                iconPanel.anchorMax = Vector2.one;
                iconPanel.pivot = Vector2.one;
                iconPanel.anchoredPosition = new Vector2(-10f, -10f);
                break;
        }
    }

    /// <summary>
    /// Centers each preview icon on an edge of its parent: 0 puts FA at the top and bomb at the
    /// bottom, 1 the reverse, 2 FA left and bomb right, 3 the reverse.
    /// </summary>
    public void RefreshButtonPosition()
    {
        switch (DataManager.instance.playerInfo.buttonPosition)
        {
            case 0:
                iconFA.anchorMin = new Vector2(0.5f, 1f);
                iconFA.anchorMax = new Vector2(0.5f, 1f);
                iconFA.pivot = new Vector2(0.5f, 1f);
                iconFA.anchoredPosition = new Vector2(0f, 0f);

                iconBomb.anchorMin = new Vector2(0.5f, 0f);
                iconBomb.anchorMax = new Vector2(0.5f, 0f);
                iconBomb.pivot = new Vector2(0.5f, 0f);
                iconBomb.anchoredPosition = new Vector2(0f, 0f);
                break;
            case 1:
                iconFA.anchorMin = new Vector2(0.5f, 0f);
                iconFA.anchorMax = new Vector2(0.5f, 0f);
                iconFA.pivot = new Vector2(0.5f, 0f);
                iconFA.anchoredPosition = new Vector2(0f, 0f);

                iconBomb.anchorMin = new Vector2(0.5f, 1f);
                iconBomb.anchorMax = new Vector2(0.5f, 1f);
                iconBomb.pivot = new Vector2(0.5f, 1f);
                iconBomb.anchoredPosition = new Vector2(0f, 0f);
                break;
            case 2:
                iconFA.anchorMin = new Vector2(0f, 0.5f);
                iconFA.anchorMax = new Vector2(0f, 0.5f);
                iconFA.pivot = new Vector2(0f, 0.5f);
                iconFA.anchoredPosition = new Vector2(0f, 0f);

                iconBomb.anchorMin = new Vector2(1f, 0.5f);
                iconBomb.anchorMax = new Vector2(1f, 0.5f);
                iconBomb.pivot = new Vector2(1f, 0.5f);
                iconBomb.anchoredPosition = new Vector2(0f, 0f);
                break;
            case 3:
                iconFA.anchorMin = new Vector2(1f, 0.5f);
                iconFA.anchorMax = new Vector2(1f, 0.5f);
                iconFA.pivot = new Vector2(1f, 0.5f);
                iconFA.anchoredPosition = new Vector2(0f, 0f);

                iconBomb.anchorMin = new Vector2(0f, 0.5f);
                iconBomb.anchorMax = new Vector2(0f, 0.5f);
                iconBomb.pivot = new Vector2(0f, 0.5f);
                iconBomb.anchoredPosition = new Vector2(0f, 0f);
                break;
        }
    }

    public void ToggleBGM()
    {
        DataManager.instance.playerInfo.enableBGM = toggleBGM.isOn;
        if (!DataManager.instance.playerInfo.enableBGM)
        {
            SoundManager.instance.StopBGM();
        }
        else
        {
            SoundManager.instance.ResumeBGM();
        }
    }

    /// <summary>
    /// Turning effects off stops them; turning them on only updates the flag.
    /// </summary>
    public void ToggleSE()
    {
        DataManager.instance.playerInfo.enableSE = toggleSE.isOn;
        if (!DataManager.instance.playerInfo.enableSE)
        {
            SoundManager.instance.StopSE();
        }
    }

    public void PreviousPanelPosition()
    {
        // Wraps below zero: from 0 the value becomes -1 and is then reset to 3.
        DataManager.instance.playerInfo.panelPosition--;
        if (DataManager.instance.playerInfo.panelPosition < 0)
        {
            DataManager.instance.playerInfo.panelPosition = 3;
        }
        RefreshPanelPosition();
    }

    public void NextPanelPosition()
    {
        // Wraps past the last corner: 3 becomes 4 and is then reset to 0.
        DataManager.instance.playerInfo.panelPosition++;
        if (DataManager.instance.playerInfo.panelPosition > 3)
        {
            DataManager.instance.playerInfo.panelPosition = 0;
        }
        RefreshPanelPosition();
    }

    public void PreviousButtonPosition()
    {
        DataManager.instance.playerInfo.buttonPosition--;
        if (DataManager.instance.playerInfo.buttonPosition < 0)
        {
            DataManager.instance.playerInfo.buttonPosition = 3;
        }
        RefreshButtonPosition();
    }

    public void NextButtonPosition()
    {
        DataManager.instance.playerInfo.buttonPosition++;
        if (DataManager.instance.playerInfo.buttonPosition > 3)
        {
            DataManager.instance.playerInfo.buttonPosition = 0;
        }
        RefreshButtonPosition();
    }

    /// <summary>
    /// A rate of 100 switches to 60, and any other rate, such as 60 or an unset value, switches to
    /// 100. The text converter is re-run so the new label key is converted, and the chosen rate is
    /// stored in player data.
    /// </summary>
    public void ChangeFramerate()
    {
        if (Application.targetFrameRate.Equals(100))
        {
            Application.targetFrameRate = 60;
            textFramerate.text = "Terms=optionFrameBtn02";
            configTextConverter.OnEnable();
        }
        else
        {
            Application.targetFrameRate = 100;
            textFramerate.text = "Terms=optionFrameBtn01";
            configTextConverter.OnEnable();
        }
        DataManager.instance.playerInfo.targetFramerate = Application.targetFrameRate;
    }

    /// <summary>
    /// Does nothing unless in guest mode. Otherwise it starts a new player, clears the guest flag
    /// both in memory and in PlayerPrefs, and then reloads scene 0 so the game starts again.
    /// </summary>
    public void SetGPGSAccount()
    {
        if (DataManager.instance.isGuestPlay)
        {
            DataManager.instance.MakeNewPlayer();
            DataManager.instance.isGuestPlay = false;
            PlayerPrefs.SetInt("SET_GUEST", 0);
            SceneManager.LoadScene(0);
        }
    }

    public void ShowCredit()
    {
        SoundManager.instance.Play("ui_yes");
        panelCredit.SetActive(true);
    }

    public void HideCredit()
    {
        panelCredit.SetActive(false);
    }

    public void Open()
    {
        SoundManager.instance.Play("ui_yes");
        gameObject.SetActive(true);
        // Records whether the back-key manager was active so that Close can restore it, then
        // disables it while this panel is open.
        backKeyManagerIsAvailable = DataManager.instance.backKeyManager.gameObject.activeInHierarchy;
        DataManager.instance.backKeyManager.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides the panel through the FSM's "hide" event rather than deactivating the object directly.
    /// It saves with SetPlayerDataToJson so the changed settings persist.
    /// </summary>
    public void Close()
    {
        SoundManager.instance.Play("ui_no");
        DataManager.instance.SetPlayerDataToJson();
        DataManager.instance.backKeyManager.gameObject.SetActive(backKeyManagerIsAvailable);
        panelConfigFSM.Fsm.Event("hide");
    }

    public IEnumerator WaitForEscape()
    {
        yield return new WaitUntil(() => Input.GetKey(KeyCode.Escape));

        Close();
    }

    public void OnControlSensitivitySliderChanged(float value)
    {
        // Stores the slider's value as given; its range comes from the slider's own limits.
        DataManager.instance.playerInfo.controlSensitivity = value;
    }

#endregion Public Methods

}
