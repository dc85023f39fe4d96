/*
 * A store button that shows a pack's banana amount and its product price, and starts a purchase of
 * that pack by its enum name. Prices come from the payment system, so when that system is not
 * ready the labels wait for its initialized event.
 */
using Assets.Scripts;
using Assets.Scripts.Controllers;
using Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.UI;

public class Button_Store_BuyItem : MonoBehaviour
{
    public StorePackItemTypes Index;
    public Text TextBananaAmount;
    public Text TextBananaPrice;

    private StoreController _storeController;

    void Awake()
    {
        _storeController = QuadaLia.Instance.StoreController;
        
        if (!_storeController.PaymentBase.IsInitialized)
        {
            _storeController.PaymentBase.PaymentSystemInitialized += PaymentBase_PaymentSystemInitialized;
        }
        else
        {
            InitializeVariables();
        }
    }

    void PaymentBase_PaymentSystemInitialized()
    {
        // Unsubscribing first means the labels are filled only once, even if the initialized event
        // is raised again.
        _storeController.PaymentBase.PaymentSystemInitialized -= PaymentBase_PaymentSystemInitialized;
        InitializeVariables();
    }

    void InitializeVariables()
    {
        var realAmount = string.Empty;
        var fakeAmount = string.Empty;

        // The product list is keyed by the pack enum's name, which is the same string that
        // BuyBanana passes to the store.
        realAmount = _storeController.PaymentBase.ProductList[Index.ToString()].price;
        fakeAmount = string.Empty;

        TextBananaAmount.text = Constants.StorePackAmounts[Index].ToString();
        TextBananaPrice.text = string.Format("{0}{1}", realAmount, fakeAmount);
    }

    public void BuyBanana()
    {
        _storeController.StartBuyItem(Index.ToString());
    }
}
