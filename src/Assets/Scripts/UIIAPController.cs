using System;
using UnityEngine;
using UnityEngine.UI;

// The shop: one button per product of the IAPCosts data marked visible
public class UIIAPController : MonoBehaviour
{
	// A Button on the root, with child Texts named "ItemName", "Description" and "Price"
	[SerializeField]
	private GameObject ProductButtonPrefab;

	// Built each time the shop opens, so the prices are the latest from the store
	void OnEnable()
	{
		UnityUtil.DestroyAllChildren(gameObject, false);
		if (IAPManager.productIDs == null)
		{
			return;
		}

		for (int i = 0; i < IAPManager.productIDs.Length; i++)
		{
			IAPCosts.ProductInfo info = IAPCosts.GetProductInformation(IAPManager.productIDs[i]);
			if (info == null || !info.Visible)
			{
				continue;
			}

			GameObject buttonObj = GameObject.Instantiate(ProductButtonPrefab);
			buttonObj.name = "IAP_" + info.ProductID;
			buttonObj.transform.SetParent(transform, false);
			UnityUtil.FindChild(buttonObj.transform, "ItemName").GetComponent<Text>().text = info.ItemName;
			UnityUtil.FindChild(buttonObj.transform, "Description").GetComponent<Text>().text = info.Description;
			UnityUtil.FindChild(buttonObj.transform, "Price").GetComponent<Text>().text = info.IAPLocalisedPrice;

			string productID = info.ProductID;
			buttonObj.GetComponent<Button>().onClick.AddListener(() => Buy(productID));
		}
	}

	// Characters and weapons are bought once (as IAPManager restores them); anything else is coins
	private static bool IsNonConsumable(string productID)
	{
		return productID.StartsWith("character_") || productID.StartsWith("weapon_");
	}

	private void Buy(string productID)
	{
		if (IsNonConsumable(productID))
		{
			IAPManager.BuyNonConsumable(productID, () => PurchaseSucceeded(productID), PurchaseFailed);
		}
		else
		{
			IAPManager.BuyConsumable(productID, () => PurchaseSucceeded(productID), PurchaseFailed);
		}
	}

	private void PurchaseSucceeded(string productID)
	{
		if (!IsNonConsumable(productID))
		{
			Inventory.Currencies.Add(Inventory.CurrencyTypes.Coins, IAPManager.GetProductQuantity(productID));
		}

		foreach (Player.Characters character in Enum.GetValues(typeof(Player.Characters)))
		{
			if (productID == "character_" + character.ToString().ToLower())
			{
				Unlockables.Characters.SetState(character, Unlockables.States.Unlocked, true);
			}
		}
		foreach (Weapon.WeaponNames weapon in Enum.GetValues(typeof(Weapon.WeaponNames)))
		{
			if (productID == "weapon_" + weapon.ToString().ToLower())
			{
				Unlockables.Weapons.SetState(weapon, Unlockables.States.Unlocked, true);
				Inventory.WeaponLevels.Set(weapon, 1);
			}
		}
		Inventory.Save();

		FromDuskUIManager.Instance.PopupIAPMessage(true);
	}

	private void PurchaseFailed(string error)
	{
		FromDuskUIManager.Instance.PopupIAPMessage(false, error);
	}
}
