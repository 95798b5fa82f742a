/*
 * Sets up in-app purchasing in Awake and handles the store's callbacks. Initialization keeps the
 * store controller and restores the god version flag from an existing receipt. ProcessPurchase
 * applies the god version itself and passes every other product to the PanelCash of whichever
 * scene is showing.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class PurchaseManager : MonoBehaviour, IStoreListener
{
    private static PurchaseManager _instance;


    public PanelCash readyScenePanelCash;
    public PanelCash gameScenePanelCash;
    public GameObject shootingScene;

    public static PurchaseManager instance
    {
        get
        {
            // Reuses a manager already in the scene, or else creates one under DataManager's
            // transform; adding the component runs Awake, which starts store initialization.
            if (!_instance)
            {
                _instance = FindObjectOfType<PurchaseManager>();
                if (!_instance)
                {
                    GameObject container = new GameObject("PurchaseManager");
                    container.transform.SetParent(DataManager.instance.transform);
                    _instance = container.AddComponent<PurchaseManager>();
                }
            }
            return _instance;
        }
    }

   



    public IStoreController controller;
    public IExtensionProvider extensions;



    private void Awake()
    {
        // One non-consumable and three consumable products are registered before Initialize, which
        // answers through OnInitialized or OnInitializeFailed.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct("lab.melsario.sonnabanana.godversion", ProductType.NonConsumable);
        builder.AddProduct("lab.melsario.sonnabanana.banana1000", ProductType.Consumable);
        builder.AddProduct("lab.melsario.sonnabanana.banana5000", ProductType.Consumable);
        builder.AddProduct("lab.melsario.sonnabanana.banana10000", ProductType.Consumable);


        UnityPurchasing.Initialize(this, builder);
    }


    //성공시 실행되는함수
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;

        // A receipt on the non-consumable means it was already bought, so the flag is restored
        // each time the store initializes.
        if (controller.products.WithID("lab.melsario.sonnabanana.godversion").hasReceipt)
        {
            DataManager.instance.isGodVersion = true;
        }


    }


    //실패시 실행되는 함수
    public void OnInitializeFailed(InitializationFailureReason error)
    {
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        if (e.purchasedProduct.definition.id.Equals("lab.melsario.sonnabanana.godversion"))
        {
            DataManager.instance.isGodVersion = true;
            // Buying the god version also equips final action FA003.
            DataManager.instance.playerInfo.userFA = "FA003";
            return PurchaseProcessingResult.Complete;
        }

        // The returned result tells the store whether the purchase is finished.
        if (shootingScene.activeInHierarchy)
        {
            return gameScenePanelCash.ProcessPurchase(e);
        }
        else
        {
            return readyScenePanelCash.ProcessPurchase(e);
        }



    }


}
