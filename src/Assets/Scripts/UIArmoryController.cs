using UnityEngine;

// The armory screen
public class UIArmoryController : MonoBehaviour
{
	public UIWeaponList WeaponList;
}
