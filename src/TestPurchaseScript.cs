/*
 * Draws a debug GUI every frame: a Buy button that requests the full-game product through the
 * shared Purchaser, and a box showing whether that product holds a receipt.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class TestPurchaseScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnGUI() {
		if (GUI.Button(new Rect(0, 0, 300, 200), "Buy")) {
			Purchaser.instance.BuyProductID(Purchaser.instance.fullGameName);
		}
		
		// The store controller is null until store setup finishes, so the receipt box only appears
		// after that.
		if (Purchaser.m_StoreController != null)  {
			Product product = Purchaser.m_StoreController.products.WithID(Purchaser.instance.fullGameName);
			GUI.Box(new Rect(0, 300, 300, 200), "" + product.hasReceipt);
		}
	}
}
