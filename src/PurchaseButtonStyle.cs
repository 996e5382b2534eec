/*
 * Rearranges the purchase panel's buttons once, in Awake, from ModelLocator's shop type and
 * UserMgr's shield flag, so both must be set before this object wakes.
 */
using UnityEngine;

public class PurchaseButtonStyle : MonoBehaviour {
	public GameObject[] PurchaseButtonStyleObject;

	public GameObject ButtonBuy;
	public GameObject ButtonOther;
	public GameObject ButtonSend;
	public GameObject ButtonCart;
	public GameObject product;

	class PurchaseButtonStyleData{
	}
	private PurchaseButtonStyleData data = new PurchaseButtonStyleData();

	private void Awake() {
		// Type 1 hides Other and Send and moves Buy and Cart to fixed x positions, keeping their
		// y; other types only set product's z to -2.
		if(ModelLocator.getInstance.ShopType == 1){
			ButtonOther.SetActive(false);
			ButtonSend.SetActive(false);
			ButtonBuy.transform.localPosition = new Vector3(59.6f,ButtonBuy.transform.localPosition.y,-2);
			ButtonCart.transform.localPosition = new Vector3(126.1f,ButtonCart.transform.localPosition.y,ButtonCart.transform.localPosition.z);
		}else{
			product.transform.localPosition = new Vector3(product.transform.localPosition.x,product.transform.localPosition.y,-2);
		}
		// Runs after the shop-type branch, so Send and Other stay hidden whatever the type.
		if(UserMgr.getInstance.isShieldSystem){
			ButtonSend.SetActive(false);
			ButtonOther.SetActive(false);
		}
	}
}
