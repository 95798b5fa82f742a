/*
 * Builds a store list by cloning a template button once for each consumable product the purchase
 * controller reports, and credits gold when a purchase completes. Initialize fills productButton,
 * which ProcessPurchase then searches by product ID. Open and Close work as a pair: Open records
 * and disables the back-key manager, while Close restores that recorded state, saves, and hides
 * the panel through its PlayMaker FSM.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.Purchasing;

public class PanelCash : MonoBehaviour
{
    public List<ButtonProduct> productButton = new List<ButtonProduct> {};

    public PanelCoin panelCoin;
    public ButtonProduct dummy;

    private PlayMakerFSM panelCashFSM;
    private bool backKeyManagerIsAvailable;

    private IStoreController controller = null;

    private PanelCash _instance = null;
    /// <summary>
    /// Looks the panel up in the scene on first use and caches it; when none exists, it logs an
    /// error and returns null.
    /// </summary>
    public PanelCash instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<PanelCash>();
                if (_instance == null)
                {
                    Debug.LogError("PanelCash not found.");
                }
            }
            return _instance;
        }
    }

    public void Awake()
    {
        panelCashFSM = GetComponent<PlayMakerFSM>();
    }

    public void OnEnable()
    {
        // Each enable starts a wait that calls Close once Escape is held down.
        StartCoroutine(WaitForEscape());
    }

    public void Start()
    {
        Initialize();
    }

    public IEnumerator WaitForEscape()
    {
        yield return new WaitUntil(() => Input.GetKey(KeyCode.Escape));

        Close();
    }

    public void Initialize()
    {
        // PurchaseManager's controller must already be set when Start runs, because its product
        // list is read at once.
        controller = PurchaseManager.instance.controller;

        for (int i = 0; i < controller.products.all.Length; i++)
        {
            ProductType type = controller.products.all[i].definition.type;
            
            if (type.Equals(ProductType.NonConsumable))
            {
                continue;
            }

            GameObject temp = Instantiate(dummy.gameObject, dummy.transform.position, dummy.transform.rotation);
            ButtonProduct button = temp.GetComponent<ButtonProduct>();

            button.textTitle.text = controller.products.all[i].metadata.localizedTitle;
            Debug.Log("textTitle["+i+"] : " + button.textTitle.text);
            button.textDescription.text = controller.products.all[i].metadata.localizedDescription;
            button.textPrice.text = controller.products.all[i].metadata.localizedPriceString;

            // Numbered by index in the full product list, including skipped non-consumables. For
            // example, with a non-consumable at index 0, the first button created is "cash001",
            // not "cash000".
            button.itemID = "cash" + string.Format("{0:D3}", i);

            // Takes the sprite whose name equals itemID. If several match, the last one wins; if
            // none match, the icon stays as cloned from the template.
            for (int j = 0; j < DataManager.instance.buttons.Length; j++)
            {
                if (DataManager.instance.buttons[j].name.Equals(button.itemID))
                {
                    button.iconProduct.sprite = DataManager.instance.buttons[j];
                }
            }

            button.panelCash = this;

            button.productID = controller.products.all[i].definition.id;
            productButton.Add(button);

            // Passing false keeps the clone's local layout values rather than its world position
            // when it is re-parented beside the template.
            temp.transform.SetParent(dummy.transform.parent, false);
            temp.SetActive(true);
            temp.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Adds the item table's priceGold for every button whose product ID matches, and saves after
    /// each match. Returns Complete even when no button matched.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        for (int i = 0; i < productButton.Count; i++)
        {
            if (productButton[i].productID == e.purchasedProduct.definition.id)
            {
                DataManager.instance.playerInfo.userGold += DataManager.instance.item[productButton[i].itemID].priceGold;
            
                Debug.Log("Purchase success! : " + productButton[i].productID);
                DataManager.instance.SetPlayerDataToJson();
            }
        }
        
        if (panelCoin != null)
        {
            panelCoin.RefreshButton();
        }

        return PurchaseProcessingResult.Complete;
    }

    public void Open()
    {
        SoundManager.instance.Play("ui_yes");
        gameObject.SetActive(true);
        backKeyManagerIsAvailable = DataManager.instance.backKeyManager.gameObject.activeInHierarchy;
        DataManager.instance.backKeyManager.gameObject.SetActive(false);
    }

    public void Close()
    {
        SoundManager.instance.Play("ui_no");
        DataManager.instance.SaveMergedJSON();
        DataManager.instance.backKeyManager.gameObject.SetActive(backKeyManagerIsAvailable);
        panelCashFSM.Fsm.Event("hide");
    }

    public void OnPurchaseClicked(string productId)
    {
        controller.InitiatePurchase(productId);
    }
}
