/*
 * Lets the player watch a rewarded ad that adds one to DataManager.instance.live. A click hands
 * this button to the readyScene FSM and opens a popup. StartAds then waits for Unity Ads to be
 * ready, shows the rewardedVideo placement and handles the result.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;


public class ButtonAds : MonoBehaviour
{
    Button button;
    Image imageCheck;
    public PlayMakerFSM readyScene;
    // Use this for initialization
    void Start()
    {
        button = transform.GetComponent<Button>();
        imageCheck = transform.GetChild(0).GetComponent<Image>();
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            button.interactable = false;
        }
    }
    public void OnClick()
    {
        readyScene.Fsm.GetFsmGameObject("buttonPurchase").Value = gameObject;
        readyScene.Fsm.Event("open ad popup");
    }
    public void StartAds()
    {
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            button.interactable = false;
            return;
        }
        StartCoroutine("ShowAds");
        // The button stays disabled while the ad runs. A finished ad leaves it disabled with the
        // check image shown until OnDisable; a skip or failure re-enables it.
        button.interactable = false;
    }

    public IEnumerator ShowAds()
    {
        imageCheck.enabled = true;
        // Checked every frame, with no timeout.
        yield return new WaitWhile(() => Advertisement.IsReady() == false);
        var options = new ShowOptions { resultCallback = HandleShowResult };
        Advertisement.Show("rewardedVideo", options);
    }

    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                DataManager.instance.live+=1;
                break;
            case ShowResult.Skipped:
                button.interactable = true;
                imageCheck.enabled = false;
                break;
            case ShowResult.Failed:
                button.interactable = true;
                imageCheck.enabled = false;
                break;
        }
    }

    /// <summary>
    /// Resets the button and check image for the next time the object is shown.
    /// </summary>
    void OnDisable()
    {
        if(button != null)
            button.interactable = true;
        if(imageCheck != null)
            imageCheck.enabled = false;
    }
}
