/*
 * Replaces key strings in every child Text, active or not, with display text, and restores the
 * keys when disabled. A key is a five-letter type, one separator character and an ID, such as
 * "Names=abc". Terms, Descs and Names look the ID up in DataManager tables for the current
 * language; Coins shows one of three coin counts and Infos the game version. Each converted Text's
 * key is kept in textDic, so RevertToConverterID can put it back and the next ConvertText
 * translates again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TextConverter : MonoBehaviour
{
    private Text[] _texts;
    private string ID = string.Empty;
    private string textType = string.Empty;
    private string tempText = string.Empty;

    private Dictionary<Text, string> textDic = new Dictionary<Text, string>();

    public void OnEnable()
    {
        ConvertText();
    }
    //출력시점에 코드테이블값을 찾아 Converting함
    public void ConvertText()
    {
        _texts = transform.GetComponentsInChildren<Text>(true);

        // Clearing drops keys saved by an earlier call; texts converted then no longer start with
        // a prefix, so only this call's texts can be reverted.
        textDic.Clear();

        // Converting
        foreach (Text _text in _texts)
        {
            if (!_text.text.StartsWith("Terms") && !_text.text.StartsWith("Descs") && !_text.text.StartsWith("Coins")
                && !_text.text.StartsWith("Names") && !_text.text.StartsWith("Infos"))
            {
                continue;
            }
            // Characters 0 to 4 are the type and everything after index 5 is the ID, e.g.
            // "Coins=total" gives type "Coins" and ID "total".
            this.textType = _text.text.Substring(0, 5);
            this.ID = _text.text.Substring(6);
            // An ID or a language that no branch matches keeps the text as it is.
            this.tempText = _text.text;

            switch (this.textType)
            {
                case "Terms":
                    // An unknown ID skips the Text entirely: it keeps its key and is not recorded
                    // for reverting.
                    if (DataManager.instance.terms.ContainsKey(ID) == false)
                        continue;
                    if (DataManager.instance.gameInfo.language == LANGUAGE.KOREAN)
                    {
                        this.tempText = DataManager.instance.terms[ID].text_k;
                    }
                    else if (DataManager.instance.gameInfo.language == LANGUAGE.ENGLISH)
                    {
                        this.tempText = DataManager.instance.terms[ID].text_e;
                    }
                    else if (DataManager.instance.gameInfo.language == LANGUAGE.JAPANESE)
                    {
                        this.tempText = DataManager.instance.terms[ID].text_j;
                    }
                    break;
                case "Descs":
                    if (DataManager.instance.descriptions.ContainsKey(ID) == false)
                        continue;
                    if (DataManager.instance.gameInfo.language == LANGUAGE.KOREAN)
                    {
                        this.tempText = DataManager.instance.descriptions[ID].text_k;
                    }
                    else if (DataManager.instance.gameInfo.language == LANGUAGE.ENGLISH)
                    {
                        this.tempText = DataManager.instance.descriptions[ID].text_e;
                    }
                    else if (DataManager.instance.gameInfo.language == LANGUAGE.JAPANESE)
                    {
                        this.tempText = DataManager.instance.descriptions[ID].text_j;
                    }
                    break;
                case "Coins":
                    // An unmatched Coins or Infos ID leaves the text unchanged, but the Text is
                    // still recorded.
                    if (ID == "total")
                    {
                        this.tempText = DataManager.instance.totalCoin.ToString();
                    }
                    else if (ID == "current")
                    {
                        this.tempText = DataManager.instance.currentCoinInStage.ToString();
                    }
                    else if (ID == "cost")
                    {
                        this.tempText = DataManager.instance.costForContinue.ToString();
                    }
                    break;

                case "Names":
                    if (DataManager.instance.names.ContainsKey(ID) == false)
                        continue;
                    if (DataManager.instance.gameInfo.language == LANGUAGE.KOREAN)
                    {
                        this.tempText = DataManager.instance.names[ID].text_k;
                    }
                    else if (DataManager.instance.gameInfo.language == LANGUAGE.ENGLISH)
                    {
                        this.tempText = DataManager.instance.names[ID].text_e;
                    }
                    else if (DataManager.instance.gameInfo.language == LANGUAGE.JAPANESE)
                    {
                        this.tempText = DataManager.instance.names[ID].text_j;
                    }
                    break;
                case "Infos":
                    if (ID == "gameVersion")
                    {
                        this.tempText = "V " + DataManager.instance.gameInfo.gameVersion;
                    }
                    break;
            }

            // The key is saved before being overwritten; each Text appears once in _texts and the
            // dictionary was cleared, so Add never meets a duplicate.
            textDic.Add(_text, _text.text);

            _text.text = tempText;
            // SetAllDirty makes the UI rebuild the Text's layout and mesh for the new string.
            _text.SetAllDirty();
        }

    }

    private void OnDisable()
    {
        // Putting the keys back on disable lets the next OnEnable translate again, for example in
        // a changed language.
        this.RevertToConverterID();

    }


    public void RevertToConverterID()
    {
        foreach (KeyValuePair<Text, string> kvp in textDic)
        {
            // A Text destroyed since conversion compares equal to null in Unity and is skipped.
            if (kvp.Key == null)
                continue;

            kvp.Key.text = kvp.Value;
            kvp.Key.SetAllDirty();
        }

        textDic.Clear();
    }


}
