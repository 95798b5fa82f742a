/*
 * PlayMaker action that loads the saved game state from a local JSON file into the DataManager
 * singleton while showing the device's activity spinner. OnEnter starts the spinner and calls
 * LoadGameFromJSON. That method parses the save file if it exists, or otherwise builds a first-run
 * player record through MakeNewPlayer. It then stops the spinner and finishes. Either way,
 * DataManager.instance.saveJSON holds the result afterwards.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System.IO;
using System;

[ActionCategory("SonnaBanana")]
public class LoadFromCloud : FsmStateAction
{
    public LoadFromCloud()
    {
    }

    public override void OnEnter()
    {
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
        Handheld.StartActivityIndicator();

        if (DataManager.instance.isGuestPlay) {
            LoadGameFromJSON();
        } else {
            LoadGameFromJSON();
        }
    }

    public void LoadGameFromJSON()
  	{
		// The save sits in the platform's persistent data folder under the fixed name save.json.
		// It is read whole and parsed as one Fungus JSONObject.
		string filePath = Application.persistentDataPath + "/save.json";

		if(System.IO.File.Exists(filePath))
		{
			string dataAsJson = string.Empty;
			// The using block closes the reader before parsing, even if reading throws.
			using (StreamReader sr = System.IO.File.OpenText (filePath)) {
				dataAsJson = sr.ReadToEnd();
			}
			DataManager.instance.saveJSON = new Fungus.JSONObject(dataAsJson);
		}
		else
		{
            MakeNewPlayer();
		}

        Handheld.StopActivityIndicator();
		Finish();
  	}

    /// <summary>
    /// Fills DataManager.instance.playerInfo with first-run defaults and mirrors each field into a
    /// new JSON object. It then replaces saveJSON with a root holding only that object and asks
    /// DataManager to save it.
    /// </summary>
    public void MakeNewPlayer()
  	{
		Fungus.JSONObject playerInfo = null;

		// Seeds Unity's generator from the current time; the cast to int narrows the 64-bit value.
		// The ID is "user" plus an uppercase hex number below int.MaxValue, e.g. 255 gives
		// "userFF".
		UnityEngine.Random.InitState((int)DateTime.Now.ToBinary());
        DataManager.instance.playerInfo.userID = "user" + UnityEngine.Random.Range(0, int.MaxValue).ToString("X");
        DataManager.instance.playerInfo.userName = "BananaMan";
        // A signed-in platform user overrides both the generated ID and the default name.
        if(UnityEngine.Social.localUser.authenticated) {
            DataManager.instance.playerInfo.userID = UnityEngine.Social.localUser.id;
            DataManager.instance.playerInfo.userName = UnityEngine.Social.localUser.userName;
        }
        DataManager.instance.playerInfo.userGold = 0;
        DataManager.instance.playerInfo.userBomb = "bomb001";
        DataManager.instance.playerInfo.userFA = "FA001";
        DataManager.instance.playerInfo.enableBGM = true;
        DataManager.instance.playerInfo.enableSE = true;
        DataManager.instance.playerInfo.panelPosition = 0;
        DataManager.instance.playerInfo.buttonPosition = 0;
        DataManager.instance.playerInfo.targetFramerate = 100;
        DataManager.instance.playerInfo.totalPlaytime = 0;

		playerInfo = new Fungus.JSONObject(Fungus.JSONObject.Type.OBJECT);
		
		playerInfo.AddField("userID", DataManager.instance.playerInfo.userID);
        playerInfo.AddField("userName", DataManager.instance.playerInfo.userName);
        playerInfo.AddField("userGold", DataManager.instance.playerInfo.userGold);
        playerInfo.AddField("userBomb", DataManager.instance.playerInfo.userBomb);
        playerInfo.AddField("userFA", DataManager.instance.playerInfo.userFA);
        playerInfo.AddField("enableBGM", DataManager.instance.playerInfo.enableBGM);
        playerInfo.AddField("enableSE", DataManager.instance.playerInfo.enableSE);
        playerInfo.AddField("panelPosition", DataManager.instance.playerInfo.panelPosition);
        playerInfo.AddField("buttonPosition", DataManager.instance.playerInfo.buttonPosition);
        playerInfo.AddField("targetFramerate", DataManager.instance.playerInfo.targetFramerate);
        playerInfo.AddField("totalPlaytime", DataManager.instance.playerInfo.totalPlaytime);

		// Any earlier saveJSON content is dropped; the new root has only the playerInfo entry.
		DataManager.instance.saveJSON = new Fungus.JSONObject(Fungus.JSONObject.Type.OBJECT);
		DataManager.instance.saveJSON.AddField("playerInfo", playerInfo);

        DataManager.instance.SaveMergedJSON();
	}
}
