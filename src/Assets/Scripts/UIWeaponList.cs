using UnityEngine;

public class UIWeaponList : MonoBehaviour
{
}
