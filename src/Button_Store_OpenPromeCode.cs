/*
 * Hides this button at Awake unless Constants.PromoCodeIsOpen is true; its click handler forwards
 * to the store controller's EnterCouponCode.
 */
using UnityEngine;
using Assets.Scripts;
using Assets.Scripts.Helpers;

public class Button_Store_OpenPromeCode : MonoBehaviour {

	// Use this for initialization
	void Awake () {
	    gameObject.SetActive(Constants.PromoCodeIsOpen);
    }

	public void OpenPromotionCodePopUp()
	{
        QuadaLia.Instance.StoreController.EnterCouponCode();
    }
}
