/*
 * Drives one toggle in the equip popup for a final action or bomb item. OnEnable fills the icon
 * and price from DataManager and allows selection only for unlocked items, with god items gated on
 * the god version instead. It switches on the toggle of the equipped item and colors the price by
 * affordability. OnValueChanged, when a different item is switched on, makes it
 * equipPopup.currentItem, updates the popup's texts and enables the equip button only if the price
 * is affordable.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupItem : MonoBehaviour
{

    public POPUP_TYPE popupType;
    public string itemID;//작재중인 Item의 ID를 변경하기위한 변수
    public int price;
    public Text priceText;
    public Toggle toggle;
    public EquipPopup equipPopup;

    private PlayMakerFSM readyScene;


    private Image image;


    private void OnEnable()
    {
        readyScene = equipPopup.readyScene;
        toggle = transform.GetComponent<Toggle>();
        image = transform.GetComponent<Image>();

        // Reset first so a toggle disabled in an earlier showing does not stay disabled; each item
        // type below sets its own value.
        toggle.interactable = true;

        if (popupType == POPUP_TYPE.FINAL_ACTION)
        {
            image.sprite = DataManager.instance.finalAction[itemID].faImage;
            price = DataManager.instance.finalAction[itemID].priceGold;

            toggle.interactable = DataManager.instance.finalAction[itemID].isUnlock;

            // For god items the god version flag replaces the unlock flag, so a locked god item is
            // still selectable in the god version.
            if (DataManager.instance.finalAction[itemID].isGod)
            {
                toggle.interactable = DataManager.instance.isGodVersion;
            }

            if (DataManager.instance.playerInfo.userFA.Equals(itemID))
            {
                toggle.isOn = true;
                equipPopup.currentItem = itemID;
            }





        }
        else if (popupType == POPUP_TYPE.BOMB)
        {
            image.sprite = DataManager.instance.bomb[itemID].bombImage;
            price = DataManager.instance.bomb[itemID].priceGold;

            toggle.interactable = DataManager.instance.bomb[itemID].isUnlock;

            if (DataManager.instance.bomb[itemID].isGod)
            {
                toggle.interactable = DataManager.instance.isGodVersion;
            }

            if (DataManager.instance.playerInfo.userBomb.Equals(itemID))
            {
                toggle.isOn = true;
                equipPopup.currentItem = itemID;
            }
        }

        priceText.text = price.ToString();

        // A price of 0 shows no number, but the color below is still set.
        if (price == 0)
        {
            priceText.text = string.Empty;
        }

        if (price > DataManager.instance.playerInfo.userGold)
        {
            priceText.color = new Color(1, 0.4f, 0.4f);
        }
        else
        {
            priceText.color = new Color(250f / 255f, 1, 167f / 255f);
        }


    }

    public void OnValueChanged(bool isOn)
    {
        // Switching off, or switching on the item that is already current, does nothing.
        if (isOn && equipPopup.currentItem != itemID)
        {
            SoundManager.instance.Play("ui_select");
            equipPopup.currentItem = itemID;
            equipPopup.RefreshDescPanel();


            switch (this.popupType)
            {
                case POPUP_TYPE.FINAL_ACTION:
                    // The "Names=" and "Descs=" prefixes are the key form that TextConverter
                    // recognizes.
                    readyScene.Fsm.GetFsmGameObject("textItemName").Value.GetComponent<Text>().text = "Names=" + DataManager.instance.finalAction[itemID].faName;
                    readyScene.Fsm.GetFsmGameObject("textItemDesc").Value.GetComponent<Text>().text = "Descs=" + DataManager.instance.finalAction[itemID].faDesc;
                    break;
                case POPUP_TYPE.BOMB:
                    readyScene.Fsm.GetFsmGameObject("textItemName").Value.GetComponent<Text>().text = "Names=" + DataManager.instance.bomb[itemID].name;
                    readyScene.Fsm.GetFsmGameObject("textItemDesc").Value.GetComponent<Text>().text = "Descs=" + DataManager.instance.bomb[itemID].desc;
                    break;
                default:
                    break;
            }

            this.equipPopup.isChanged = true;

            this.equipPopup.buttonEquip.interactable = true;

            // Unaffordable items can be previewed, but the equip button stays disabled.
            if(this.price > DataManager.instance.playerInfo.userGold)
            {
                this.equipPopup.buttonEquip.interactable = false;
            }





        }


    }


}
