// Stand-in for the app-store billing service (Unity IAP behind the game's ShopController): no store
// is reachable here, so no product is registered and nothing is ever paid. Compiled into the game.
using UnityEngine;
using UnityEngine.Purchasing;

public class ShopController : MonoBehaviour {
	public static ShopController Instance;

	void Awake() {
		if (Instance == null) {
			Instance = this;
		}
	}

	// Registers the products with the store: none here, every purchase stays unpaid
	public void InitializePurchasing() {
		Debug.Log("Billing: " + Store.Name + " has no products");
	}

	// Confirms a purchase the game server has credited: there is none to confirm
	public void EndTransaction(string product_id) {
		Debug.Log("Billing: no pending purchase " + product_id);
	}
}

namespace UnityEngine.Purchasing {
	// The store the game would buy from: none
	public static class Store {
		public const string Name = "no store";
	}
}
